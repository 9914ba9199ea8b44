// Stand-in for the Unity engine: UnityEngine.UI's Graphic, Text and Image, the drawn parts of a
// canvas. Nothing is drawn; they keep their settings, estimate their preferred height for the
// layout, and an enabled Text's text is part of GUI.LastFrameText.
namespace UnityEngine
{
	public enum HorizontalWrapMode
	{
		Wrap,
		Overflow
	}

	public enum VerticalWrapMode
	{
		Truncate,
		Overflow
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;

		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }

		// An estimate: each line 1.2 font sizes high, times the line spacing.
		public float preferredHeight {
			get { return (text ?? "").Split ('\n').Length * fontSize * 1.2f * lineSpacing; }
		}
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public bool preserveAspect { get; set; }

		// The stand-in's sprites have no size.
		public float preferredHeight { get { return 0f; } }
	}
}
