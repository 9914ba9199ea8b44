using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Static debug helpers. Every drawing method carries [Conditional("UNITY_EDITOR")], so outside the
/// editor the compiler drops each call site, argument evaluation included; the bodies here draw
/// nothing.
/// </summary>
public class DebugViz : MonoBehaviour {

	#region Static
	/// <summary>
	/// Enable to disable all visualisations.
	/// </summary>
	public static bool		enableVisualisations	= true;

	/// <summary>
	/// Default visualisation color.
	/// </summary>
	public static Color		defaultColor			= Color.blue;

	/// <summary>
	/// Default duration for visualisations in seconds.
	/// </summary>
	public static float		defaultDuration		= 3.0f;

	/// <summary>
	/// Size/length of the crosses drawn at points. This value is multiplied with Vector3.one
	/// </summary>
	public static float		pointCrossSize		= 10f;

	/// <summary>
	/// Default text visualisation color.
	/// </summary>
	public static Color		textColor 			= Color.white;
	
	/// <summary>
	/// Default text visualisation size.
	/// </summary>
	public static int		textSize			= 10;
	
	/// <summary>
	/// Default color of raycast when this ray hits.
	/// </summary>
	public static Color		raycastHitColor	= Color.green;
	
	/// <summary>
	/// Default color of raycast when this ray misses.
	/// </summary>
	public static Color		raycastMissColor	= Color.red;
	
	/// <summary>
	/// Default duration for raycast visualisations in seconds.
	/// </summary>
	public static float		raycastDuration	= 0.1f;
	
	
	/// <summary>
	/// Default horizontal scale for graphs: one unit per 1/60 of a second, e.g. 60 samples span one
	/// unit.
	/// </summary>
	public const float		defaultTimeScale	= 1f/60f;
	/// <summary>
	/// Default vertical scale for graphs: a value of 100 maps to one unit.
	/// </summary>
	public const float		defaultValueScale	= 1f/100f;
	#endregion Static
	
	/// <summary>
	/// Visualize a point as a 3d cross.
	/// </summary>
	/// <param name="point">Point.</param>
	/// <param name="color">Color.</param>
	/// <param name="duration">Duration.</param>
	[Conditional("UNITY_EDITOR")]
	public static void Point (Vector3 point, Color? color = null, float duration = -1) {
	}
	

	/// <summary>
	/// Visualize a line between start and end.
	/// </summary>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="color">Color.</param>
	/// <param name="duration">Duration.</param>
	[Conditional("UNITY_EDITOR")]
	public static void Line (Vector3 start, Vector3 end, Color? color = null, float duration=-1) {
	}
	
	/// <summary>
	/// Visualize a line with a distance along a direction.
	/// </summary>
	/// <param name="start">Start.</param>
	/// <param name="direction">Direction.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="color">Color.</param>
	/// <param name="duration">Duration.</param>
	[Conditional("UNITY_EDITOR")]
	public static void Line (Vector3 start, Vector3 direction, float distance, Color? color = null, float duration=-1) {
	}
	
	/// <summary>
	/// Visualize as a ray.
	/// </summary>
	/// <param name="ray">Ray.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="color">Color.</param>
	/// <param name="duration">Duration.</param>
	[Conditional("UNITY_EDITOR")]
	public static void Ray (Ray ray, float distance, Color? color = null, float duration=-1) {
	}
	
	/// <summary>
	/// Visualize a line with an arrow at the end.
	/// </summary>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="color">Color.</param>
	/// <param name="duration">Duration.</param>
	[Conditional("UNITY_EDITOR")]
	public static void Arrow (Vector3 start, Vector3 end, Color? color = null, float duration=-1) {
	}
	
	/// <summary>
	/// Visualize as sphere of wireframes.
	/// </summary>
	/// <param name="center">Center.</param>
	/// <param name="radius">Radius.</param>
	/// <param name="color">Color.</param>
	/// <param name="duration">Duration.</param>
	[Conditional("UNITY_EDITOR")]
	public static void Sphere (Vector3 center, float radius, Color? color = null, float duration=-1) {
	}
	
	/// <summary>
	/// Visualize as a cube wireframe centered on a position.
	/// </summary>
	/// <param name="center">Center.</param>
	/// <param name="size">Size.</param>
	/// <param name="color">Color.</param>
	/// <param name="duration">Duration.</param>
	[Conditional("UNITY_EDITOR")]
	public static void Cube (Vector3 center, Vector3 size, Color? color = null, float duration=-1) {
	}
	
	/// <summary>
	/// Visualize a Unity Bounds object.
	/// </summary>
	/// <param name="bounds">Bounds.</param>
	/// <param name="color">Color.</param>
	/// <param name="duration">Duration.</param>
	[Conditional("UNITY_EDITOR")]
	public static void Bounds (Bounds bounds, Color? color = null, float duration=-1) {
	}
	
	
	/// <summary>
	/// Display a 3d text string at a world position.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="text">Text.</param>
	/// <param name="color">Color.</param>
	/// <param name="duration">Duration.</param>
	[Conditional("UNITY_EDITOR")]
	public static void Text3D (Vector3 position, string text, Color? color = null, float duration=-1) {
	}
	


	/// <summary>
	/// Create or reconfigure a named time graph visualisation.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="timeScale">Time scale.</param>
	/// <param name="valueScale">Value scale.</param>
	/// <param name="color">Color.</param>
	[Conditional("UNITY_EDITOR")]
	public static void ConfigureGraph (string name, float timeScale = DebugViz.defaultTimeScale, float valueScale = DebugViz.defaultValueScale, Color? color = null) {
	}
	
	
	/// <summary>
	/// Add values to a named time graph.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="time">Time.</param>
	/// <param name="value">Value.</param>
	[Conditional("UNITY_EDITOR")]
	public static void Graph (string name, float time, float value) {
	}


	
	/// <summary>
	/// Raycast with debug visualisation.
	/// </summary>
	/// <param name="origin">Origin.</param>
	/// <param name="direction">Direction.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="layers">Layers.</param>
	/// <param name="visualize">Enable visualization.</param>
	public static bool Raycast (Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layers=Physics.DefaultRaycastLayers, bool visualize = true) {
		// Normalizing keeps distance measured in world units whatever the length of the passed
		// direction; a zero vector normalizes to zero.
		direction = direction.normalized;
		// The visualize flag is ignored here; this only forwards to Physics.Raycast.
		return Physics.Raycast(origin, direction, distance, layers);
	}
	
	/// <summary>
	/// Raycast with debug visualisation.
	/// </summary>
	/// <param name="origin">Origin.</param>
	/// <param name="direction">Direction.</param>
	/// <param name="layers">Layers.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="visualize">Enable visualization.</param>
	public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layers=Physics.DefaultRaycastLayers, bool visualize = true) {
		// Normalized so distance is in world units, as in the overload above.
		direction = direction.normalized;
		return Physics.Raycast(origin, direction, out hitInfo, distance, layers);
	}
	
	/// <summary>
	/// Raycast with debug visualisation.
	/// </summary>
	/// <param name="ray">Ray.</param>
	/// <param name="layers">Layers.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="visualize">Enable visualization.</param>
	public static bool Raycast (Ray ray, float distance = Mathf.Infinity, int layers=Physics.DefaultRaycastLayers, bool visualize = true) {
		// Ray already stores a normalized direction, so no normalization is needed.
		return Physics.Raycast(ray, distance, layers);
	}
	
	/// <summary>
	/// Raycast with debug visualisation.
	/// </summary>
	/// <param name="ray">Ray.</param>
	/// <param name="hitInfo">Hit info.</param>
	/// <param name="layers">Layers.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="visualize">Enable visualization.</param>
	public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layers=Physics.DefaultRaycastLayers, bool visualize = true) {
		return Physics.Raycast(ray, out hitInfo, distance, layers);
	}
	
	/// <summary>
	/// Raycast all with debug visualisation.
	/// </summary>
	/// <param name="ray">Ray.</param>
	/// <param name="layers">Layers.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="visualize">Enable visualization.</param>
	public static RaycastHit[] RaycastAll (Ray ray, float distance = Mathf.Infinity, int layers=Physics.DefaultRaycastLayers, bool visualize = true) {
		return Physics.RaycastAll(ray, distance, layers);
	}
	
	/// <summary>
	/// Raycast all with debug visualisation.
	/// </summary>
	/// <param name="origin">Origin.</param>
	/// <param name="direction">Direction.</param>
	/// <param name="distance">Distance.</param>
	/// <param name="layers">Layers.</param>
	/// <param name="visualize">Enable visualization.</param>
	public static RaycastHit[] RaycastAll (Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layers=Physics.DefaultRaycastLayers, bool visualize = true) {
		// Unlike the single-hit origin/direction overload, direction is passed through without
		// normalizing.
		return Physics.RaycastAll(origin, direction, distance, layers);
	}
	


	



	#region Mono/Instance
	/// <summary>
	/// Never assigned in the code shown, so Instance stays null.
	/// </summary>
	protected static DebugViz _instance = null;
	protected static DebugViz Instance {
		get {
			return _instance;
		}
	}
	#endregion Mono/Instance

}
