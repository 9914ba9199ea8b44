using System.Linq;
using UnityEngine;

public static class GameObjectExtensions {
	/// <summary>Whether the object has one of the identities (Relations.Is).</summary>
	public static bool Is(this GameObject target, params string[] relations) {
		return Relations.Is(target, relations);
	}

	/// <summary>
	/// Lets the object's emitters fade out over duration (EmitterDestroyer.DestroyNicely), then
	/// destroys it once their particles are gone.
	/// </summary>
	public static void DestroyNicely(this GameObject target, float duration = 0f) {
		EmitterDestroyer.DestroyNicely(target, duration);
	}

	public static void SendMessage(this GameObject target, string methodName, object value, bool requireReceiver) {
		target.SendMessage(methodName, value, requireReceiver ? SendMessageOptions.RequireReceiver : SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Leaves only what is drawn: destroys the scripts, joints, colliders and rigidbodies of the
	/// object and its children.
	/// </summary>
	public static void DestroyLogic(this GameObject target) {
		foreach (var c in target.GetComponentsInChildren<MonoBehaviour>(true))
			Object.Destroy(c);
		foreach (var c in target.GetComponentsInChildren<Joint>(true))
			Object.Destroy(c);
		foreach (var c in target.GetComponentsInChildren<Collider>(true))
			Object.Destroy(c);
		foreach (var c in target.GetComponentsInChildren<Rigidbody>(true))
			Object.Destroy(c);
	}

	/// <summary>The first component that implements T, usually an interface.</summary>
	public static T GetComponentImplementing<T>(this GameObject target) where T : class {
		return target.GetComponents<Component>().OfType<T>().FirstOrDefault();
	}

	public static T[] GetComponentsImplementing<T>(this GameObject target) where T : class {
		return target.GetComponents<Component>().OfType<T>().ToArray();
	}

	/// <summary>The first T on the object (unless includeSelf is false) or on one of its parents.</summary>
	public static T GetComponentInParents<T>(this GameObject target, bool includeSelf = true) where T : Component {
		Transform current = includeSelf ? target.transform : target.transform.parent;
		while (current != null) {
			T found = current.GetComponent<T>();
			if (found != null)
				return found;
			current = current.parent;
		}
		return null;
	}

	public static void SetChildrenActive(this GameObject target, bool active) {
		foreach (Transform child in target.transform)
			child.gameObject.SetActive(active);
	}

	public static void SetLayerRecursively(this GameObject target, int layer) {
		target.layer = layer;
		foreach (Transform child in target.transform)
			child.gameObject.SetLayerRecursively(layer);
	}
}
