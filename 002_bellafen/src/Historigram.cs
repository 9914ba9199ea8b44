/*
 * Draws a scrolling bar graph over a camera's image. AddValue writes samples into a ring buffer
 * with one slot per screen pixel column. OnPostRender, which runs on the camera the Create
 * overloads attach to, resizes the buffer to the current screen width and draws one vertical GL
 * line per column, oldest sample on the left.
 */
using System;
using UnityEngine;

public class Historigram : MonoBehaviour {

	public int				depth				= 0;
	public float			offset				= 0;
	public float			scale				= 1;
	public Color			color				= Color.red;


	protected float[]		values;
	protected int			valueIndex;

	private static Material _lineMaterial;
	
	/// <summary>
	/// Create a historigram renderer for the main camera.
	/// </summary>
	/// <returns>Render instance.</returns>
	public static Historigram Create () {
		return Camera.main.gameObject.AddComponent<Historigram>();
	}
	
	/// <summary>
	/// Create a historigram renderer for the specified camera.
	/// </summary>
	/// <param name="cam">Camera.</param>
	/// <returns>Render instance.</returns>
	public static Historigram Create (Camera cam) {
		return cam.gameObject.AddComponent<Historigram>();
	}
	
	/// <summary>
	/// Create a historigram renderer for camera with specified name.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <returns>Render instance.</returns>
	public static Historigram Create (string name) {
		// The first camera whose name matches exactly is used; if none matches, an exception is
		// thrown.
		Camera cam = null;
		foreach (Camera c in Camera.allCameras) {
			if (c.name == name) {
				cam = c;
				break;
			}
		}
		if (cam == null) { throw new Exception("Historigram: Camera '" + name + "' could not be found."); }
		return Create(cam);
	}
	
	
	/// <summary>
	/// The buffer is made on the first value with Screen.width slots; valueIndex starts at -1 so
	/// that value lands in slot 0, and once full each new value overwrites the oldest.
	/// </summary>
	public void AddValue (float v) {
		if (values == null) {
			values		= new float[Screen.width];
			valueIndex	= -1;
		}
		
		valueIndex++;
		if (valueIndex >= values.Length) {
			valueIndex = 0;
		}
		
		values[valueIndex] = v;
	}

	private static Material LineMaterial {
		get {
			if (!_lineMaterial) {
				// Unity has a built-in shader that is useful for drawing
				// simple colored things.
				_lineMaterial = new Material( "Shader \"Lines/Colored Blended\" {" +
				                          "SubShader { Pass { " +
				                          "	Blend SrcAlpha OneMinusSrcAlpha " +
				                          "	ZWrite Off Cull Off Fog { Mode Off } " +
				                          "	BindChannels {" +
				                          "	Bind \"vertex\", vertex Bind \"color\", color }" +
				                          "} } }" );
				_lineMaterial.hideFlags					= HideFlags.HideAndDontSave;
				_lineMaterial.shader.hideFlags			= HideFlags.HideAndDontSave;
			}
			return _lineMaterial;
		}
	}

	protected void OnPostRender () {
		if (values == null) { return; }
		if (values.Length != Screen.width) {
			var oldValues	= values;
			values			= new float[Screen.width];
			// Growing copies all old slots to the front and keeps valueIndex. Shrinking keeps the
			// newest run only when the write index lies past the new length, e.g. 800 slots, width
			// 600, valueIndex 700: slots 101–700 are copied and valueIndex becomes 599; otherwise
			// the first 600 slots are kept.
			if (oldValues.Length < Screen.width) {
				Array.Copy(oldValues, values, oldValues.Length);
			}
			else if (oldValues.Length > Screen.width) {
				if (valueIndex < values.Length) {
					Array.Copy(oldValues, values, values.Length);
				}
				else {
					Array.Copy(oldValues, valueIndex-(values.Length-1), values, 0, values.Length);
					valueIndex = values.Length-1;
				}
			}
		}


		GL.PushMatrix();
		LineMaterial.SetPass(0);
		// In pixel coordinates column i is screen x, and each bar is value × scale pixels tall
		// above offset.
		GL.LoadPixelMatrix();
		DrawHistorigram();
 		GL.PopMatrix();
	}

	protected void DrawHistorigram () {
		int index = valueIndex;
		for (var i = 0; i < values.Length; i++) {
			index++;
			if (index >= values.Length) {
				index = 0;
			}
			GL.Begin(GL.LINES);
			GL.Color(color);
			GL.Vertex3(i, offset, depth);
			GL.Vertex3(i, offset+values[index]*scale, depth);
			GL.End();
		}
	}
}
