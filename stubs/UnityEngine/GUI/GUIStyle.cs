// Stand-in for the Unity engine: GUIStyle, GUIStyleState, RectOffset and GUISkin, the looks of
// the immediate mode GUI. Styles keep their settings; CalcSize estimates the size of a text.
namespace UnityEngine
{
	public class GUIStyle
	{
		public GUIStyle ()
		{
			normal = new GUIStyleState ();
			padding = new RectOffset ();
		}

		public GUIStyle (GUIStyle other)
		{
			font = other.font;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			alignment = other.alignment;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			padding = new RectOffset { left = other.padding.left, right = other.padding.right, top = other.padding.top, bottom = other.padding.bottom };
		}

		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public GUIStyleState normal { get; set; }
		public RectOffset padding { get; set; }

		// An estimate: each character half the font size wide, each line 1.2 font sizes high
		// (a font size of 0 is the default font's 13).
		public Vector2 CalcSize (GUIContent content)
		{
			var size = fontSize > 0 ? fontSize : 13;
			var lines = (content.text ?? "").Split ('\n');
			var longest = 0;
			foreach (var line in lines)
				longest = Mathf.Max (longest, line.Length);
			return new Vector2 (longest * size * 0.5f + padding.left + padding.right, lines.Length * size * 1.2f + padding.top + padding.bottom);
		}
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
		public Texture2D background { get; set; }
	}

	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle label { get; set; } = new GUIStyle ();
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}
}
