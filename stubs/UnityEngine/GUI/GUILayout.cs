// Stand-in for the Unity engine: GUILayout and GUILayoutUtility, the automatic layout of the
// immediate mode GUI. A single pass places each element after the one before it in its
// horizontal or vertical group (FlexibleSpace takes no room); labels are kept as GUI's are.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal float width;
	}

	public static class GUILayout
	{
		class Group
		{
			public bool vertical;
			public float x, y, cursor, breadth, width = -1f;
			public RectOffset padding;
		}

		static readonly List<Group> groups = new List<Group> ();
		internal static Rect lastRect;

		static GUILayout () { Reset (); }

		internal static void Reset ()
		{
			groups.Clear ();
			groups.Add (new Group { vertical = true });
			lastRect = new Rect ();
		}

		static Group Top { get { return groups[groups.Count - 1]; } }

		static Rect Next (float width, float height)
		{
			var g = Top;
			return g.vertical ? new Rect (g.x, g.y + g.cursor, width, height) : new Rect (g.x + g.cursor, g.y, width, height);
		}

		internal static Rect Place (float width, float height)
		{
			var rect = Next (width, height);
			var g = Top;
			g.cursor += g.vertical ? height : width;
			g.breadth = Mathf.Max (g.breadth, g.vertical ? width : height);
			return lastRect = rect;
		}

		static float Width (GUILayoutOption[] options, float width)
		{
			foreach (var option in options)
				width = option.width;
			return width;
		}

		static void Begin (bool vertical, GUIStyle style, GUILayoutOption[] options)
		{
			var start = Next (0f, 0f);
			var padding = style == null ? new RectOffset () : style.padding;
			groups.Add (new Group {
				vertical = vertical,
				x = start.x + padding.left,
				y = start.y + padding.top,
				width = Width (options, -1f),
				padding = padding
			});
		}

		static void End ()
		{
			var g = Top;
			groups.RemoveAt (groups.Count - 1);
			float width = g.vertical ? g.breadth : g.cursor, height = g.vertical ? g.cursor : g.breadth;
			width += g.padding.left + g.padding.right;
			height += g.padding.top + g.padding.bottom;
			Place (g.width >= 0f ? g.width : width, height);
		}

		/// <summary>
		/// This stub ignores the area's x, y and height, so its contents start at 0, 0. Unity
		/// places them inside screenRect.
		/// </summary>
		public static void BeginArea (Rect screenRect)
		{
			groups.Add (new Group { vertical = true, width = screenRect.width, padding = new RectOffset () });
		}

		public static void EndArea () { groups.RemoveAt (groups.Count - 1); }

		public static void BeginHorizontal (params GUILayoutOption[] options) { Begin (false, null, options); }

		public static void EndHorizontal () { End (); }

		public static void BeginVertical (GUIStyle style, params GUILayoutOption[] options) { Begin (true, style, options); }

		public static void EndVertical () { End (); }

		public static void Space (float pixels) { Top.cursor += pixels; }

		/// <summary>
		/// This stub gives FlexibleSpace no room at all, unlike Unity, where it grows to fill the
		/// group's free space.
		/// </summary>
		public static void FlexibleSpace () { }

		public static void Label (string text, GUIStyle style, params GUILayoutOption[] options)
		{
			var size = style.CalcSize (new GUIContent (text));
			Place (Width (options, size.x), size.y);
			GUI.Record (text);
		}

		public static GUILayoutOption Width (float width) { return new GUILayoutOption { width = width }; }
	}

	public static class GUILayoutUtility
	{
		public static Rect GetRect (float width, float height) { return GUILayout.Place (width, height); }

		public static Rect GetLastRect () { return GUILayout.lastRect; }
	}
}
