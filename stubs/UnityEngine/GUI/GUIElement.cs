// Stand-in for the Unity engine: GUIElement and its components GUIText and GUITexture, and the
// camera's GUILayer. They keep their settings; an enabled GUIText's text is part of GUI.LastFrameText.
namespace UnityEngine
{
	public class GUIElement : Behaviour
	{
	}

	public sealed class GUIText : GUIElement
	{
		public string text { get; set; }
		public Color color { get; set; }
	}

	public sealed class GUITexture : GUIElement
	{
		public Texture texture { get; set; }
		public Color color { get; set; }
		public Rect pixelInset { get; set; }
	}

	public sealed class GUILayer : Behaviour
	{
	}
}
