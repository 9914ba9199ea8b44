using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class TransformExtensions {
	/// <summary>The first child, or null when there is none.</summary>
	public static Transform FirstChild(this Transform transform) {
		return transform.childCount > 0 ? transform.GetChild(0) : null;
	}

	/// <summary>
	/// The first descendant named name, searched depth first; the transform itself counts only
	/// with includeSelf.
	/// </summary>
	public static Transform FindInChildren(this Transform transform, string name, bool includeSelf = true) {
		if (includeSelf && transform.name == name)
			return transform;
		foreach (Transform child in transform) {
			Transform found = child.FindInChildren(name, true);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>Every descendant whose name matches pattern.</summary>
	public static Transform[] FindAllInChildren(this Transform transform, Regex pattern) {
		return transform.GetComponentsInChildren<Transform>(true)
			.Where(t => t != transform && pattern.IsMatch(t.name)).ToArray();
	}

	/// <summary>
	/// The chain of parents from the root down to the nearest one, followed by transform itself
	/// with includeSelf.
	/// </summary>
	public static Transform[] Parents(this Transform transform, bool includeSelf = false) {
		var chain = new List<Transform>();
		for (Transform t = includeSelf ? transform : transform.parent; t != null; t = t.parent)
			chain.Insert(0, t);
		return chain.ToArray();
	}

	/// <summary>The names from the root down to transform, e.g. "Level/Trap/Spear".</summary>
	public static string Path(this Transform transform) {
		return string.Join("/", transform.Parents(true).Select(t => t.name).ToArray());
	}
}
