using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class UnityExtensions {
	/// <summary>How Explode throws the pieces apart.</summary>
	public class ExplosionOptions {
		public Vector3 explosionCenter;
		/// <summary>The impulse each piece gets, away from explosionCenter.</summary>
		public float explosionForce;
		/// <summary>Called for each piece first; returning false leaves the piece out.</summary>
		public Func<Transform, bool> processor;
		/// <summary>Runs the removal of the pieces after CleanupDelay; without one they stay.</summary>
		public MonoBehaviour cleanupHost;
	}

	/// <summary>Seconds the pieces of an explosion lie around before they are removed.</summary>
	public const float CleanupDelay = 5f;

	/// <summary>
	/// Breaks transform into its children: each is detached into Containers.Instantiated, given a
	/// rigidbody if it has none and pushed away from the explosion's center.
	/// </summary>
	public static void Explode(this Transform transform, ExplosionOptions options) {
		var pieces = new List<GameObject>();
		foreach (Transform child in transform) {
			if (options.processor != null && !options.processor(child))
				continue;
			pieces.Add(child.gameObject);
		}

		foreach (var piece in pieces) {
			piece.transform.parent = Containers.Instantiated.transform;
			var body = piece.rigidbody;
			if (body == null)
				body = piece.AddComponent<Rigidbody>();
			Vector3 away = (piece.transform.position - options.explosionCenter).normalized;
			body.AddForce(away * options.explosionForce, ForceMode.Impulse);
		}

		if (options.cleanupHost != null)
			options.cleanupHost.StartCoroutine(RemoveLater(pieces));
	}

	private static IEnumerator RemoveLater(List<GameObject> pieces) {
		yield return new WaitForSeconds(CleanupDelay);
		foreach (var piece in pieces) {
			if (piece != null)
				UnityEngine.Object.Destroy(piece);
		}
	}

	/// <summary>The smallest rect holding both.</summary>
	public static Rect Encapsulate(this Rect rect, Rect other) {
		float xMin = Mathf.Min(rect.xMin, other.xMin), yMin = Mathf.Min(rect.yMin, other.yMin);
		float xMax = Mathf.Max(rect.xMax, other.xMax), yMax = Mathf.Max(rect.yMax, other.yMax);
		return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
	}

	/// <summary>E.g. "1920 x 1080" with separator " x ".</summary>
	public static string ResolutionString(this Resolution resolution, string separator) {
		return resolution.width + separator + resolution.height;
	}

	/// <summary>A key unique to this object, e.g. for the locks it sets and later releases.</summary>
	public static string GetIdentifier(this UnityEngine.Object obj) {
		return obj.GetType().Name + "#" + obj.GetInstanceID();
	}
}
