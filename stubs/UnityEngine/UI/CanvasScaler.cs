// Stand-in for the Unity engine: UnityEngine.UI.CanvasScaler, which sizes its canvas's
// RectTransform from the screen size and its reference resolution (each frame and on a change).
namespace UnityEngine.UI
{
	public class CanvasScaler : MonoBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight,
			Expand,
			Shrink
		}

		ScaleMode scaleMode;
		ScreenMatchMode matchMode;
		float match;
		Vector2 reference = new Vector2 (800f, 600f);

		public ScaleMode uiScaleMode { get { return scaleMode; } set { scaleMode = value; Handle (); } }
		public ScreenMatchMode screenMatchMode { get { return matchMode; } set { matchMode = value; Handle (); } }
		public float matchWidthOrHeight { get { return match; } set { match = value; Handle (); } }
		public Vector2 referenceResolution { get { return reference; } set { reference = value; Handle (); } }

		void OnEnable () { Handle (); }

		void Update () { Handle (); }

		void Handle ()
		{
			var rect = transform as RectTransform;
			if (rect == null)
				return;
			float w = Screen.width, h = Screen.height, scale = 1f;
			// ConstantPhysicalSize keeps scale 1 here, while Unity scales it by the screen's DPI.
			if (scaleMode == ScaleMode.ScaleWithScreenSize) {
				float sx = w / reference.x, sy = h / reference.y;
				if (matchMode == ScreenMatchMode.MatchWidthOrHeight)
					scale = Mathf.Pow (sx, 1f - match) * Mathf.Pow (sy, match);
				else if (matchMode == ScreenMatchMode.Expand)
					scale = Mathf.Min (sx, sy);
				else
					scale = Mathf.Max (sx, sy);
			}
			rect.sizeDelta = new Vector2 (w / scale, h / scale);
		}
	}
}
