// Stand-in for the Unity engine: GUI, the immediate mode GUI. Nothing is drawn; each frame keeps
// the text of what OnGUI drew (and the names of drawn textures), read back through LastFrameText.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly List<string> drawn = new List<string> ();
		static GUISkin builtinSkin;

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static int depth { get; set; }

		public static GUISkin skin {
			get { return builtinSkin ?? (builtinSkin = new GUISkin ()); }
		}

		// What the last frame drew: the text of the OnGUI calls, then the text of every enabled
		// GUIText and UI Text of the active objects.
		public static string[] LastFrameText {
			get {
				var text = new List<string> (drawn);
				foreach (var go in Host.SceneObjects ()) {
					if (!go.activeInHierarchy)
						continue;
					foreach (var c in go.components) {
						if (c is GUIText && ((GUIText)c).enabled)
							text.Add (((GUIText)c).text);
						else if (c is Text && ((Text)c).enabled)
							text.Add (((Text)c).text);
					}
				}
				return text.ToArray ();
			}
		}

		internal static void BeginFrame ()
		{
			drawn.Clear ();
			color = backgroundColor = Color.white;
			depth = 0;
			GUILayout.Reset ();
		}

		internal static void Record (string text)
		{
			if (!string.IsNullOrEmpty (text))
				drawn.Add (text);
		}

		public static void Label (Rect position, string text, GUIStyle style) { Record (text); }

		public static void Label (Rect position, GUIContent content, GUIStyle style) { Record (content.text); }

		public static void Box (Rect position, GUIContent content, GUIStyle style) { Record (content.text); }

		public static void DrawTexture (Rect position, Texture image, ScaleMode scaleMode)
		{
			if (image != null)
				Record (image.name);
		}
	}

	public class GUIContent
	{
		public static GUIContent none { get { return new GUIContent (""); } }

		public GUIContent () : this ("") { }

		public GUIContent (string text) { this.text = text; }

		public string text { get; set; }
		public Texture image { get; set; }
	}

	public sealed class Event
	{
		// OnGUI runs once a frame here, as its repaint pass.
		public static Event current { get; } = new Event ();

		public EventType type { get { return EventType.Repaint; } }
	}

	public enum EventType
	{
		Repaint = 7
	}

	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop,
		ScaleToFit
	}
}
