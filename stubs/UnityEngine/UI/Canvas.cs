// Stand-in for the Unity engine: Canvas and CanvasGroup, the roots of the UI. Nothing is drawn;
// a canvas's RectTransform takes the size of the screen (or the one its CanvasScaler gives).
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public bool pixelPerfect { get; set; }

		void OnEnable ()
		{
			var rect = transform as RectTransform;
			if (rect != null)
				rect.sizeDelta = new Vector2 (Screen.width, Screen.height);
		}
	}

	public sealed class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
	}
}
