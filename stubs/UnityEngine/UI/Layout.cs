// Stand-in for the Unity engine: UnityEngine.UI's layout components (LayoutElement, the horizontal
// and vertical layout groups) and LayoutUtility. They keep their settings and give preferred
// heights from their children; nothing is moved.
namespace UnityEngine.UI
{
	public class LayoutElement : MonoBehaviour
	{
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
		public float flexibleWidth { get; set; } = -1f;
	}

	public abstract class LayoutGroup : MonoBehaviour
	{
		public TextAnchor childAlignment { get; set; }

		public abstract float preferredHeight { get; }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public bool childForceExpandWidth { get; set; } = true;
		public bool childForceExpandHeight { get; set; } = true;

		protected float ChildHeights (bool sum)
		{
			var height = 0f;
			foreach (Transform child in transform)
				if (child.gameObject.activeInHierarchy && child is RectTransform) {
					var h = LayoutUtility.GetPreferredHeight ((RectTransform)child);
					height = sum ? height + h : Mathf.Max (height, h);
				}
			return height;
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override float preferredHeight { get { return ChildHeights (false); } }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override float preferredHeight { get { return ChildHeights (true); } }
	}

	public static class LayoutUtility
	{
		// The largest of what the enabled layout parts of the object ask for.
		public static float GetPreferredHeight (RectTransform rect)
		{
			var height = 0f;
			foreach (var c in rect.GetComponents<Behaviour> ()) {
				if (!c.enabled)
					continue;
				if (c is LayoutElement)
					height = Mathf.Max (height, ((LayoutElement)c).minHeight);
				else if (c is Text)
					height = Mathf.Max (height, ((Text)c).preferredHeight);
				else if (c is Image)
					height = Mathf.Max (height, ((Image)c).preferredHeight);
				else if (c is LayoutGroup)
					height = Mathf.Max (height, ((LayoutGroup)c).preferredHeight);
			}
			return height;
		}
	}
}
