/*
 * A lazily created singleton component keeps a table of collider pairs whose physics collisions
 * have been switched off, each with the game time at which the switch-off ends. The static For
 * overloads turn rigidbodies and game objects into collider pairs, call Physics.IgnoreCollision on
 * each and store an expiry. Nomore re-enables a pair at once, while Ignores and IgnoredBy only
 * read the table. Update re-enables and drops entries whose time has passed or whose collider was
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This class allows you to locally ignore collisions between specific colliders, rigidbodies, or gameObjects using the static methods << For >>, and << Nomore >>.
/// </summary>
public class IgnoreCollision : MonoBehaviour {
	/// <summary>
	/// Represents a non-ordered pair of colliders.
	/// </summary>
	protected struct IgnorePair : System.IEquatable<IgnorePair>
	{
		public IgnorePair(Collider coll1, Collider coll2)
		{
			collider1 = coll1;
			collider2 = coll2;
		}

		public static IgnorePair For(Collider coll1, Collider coll2) { return new IgnorePair(coll1, coll2); }

		public Collider collider1;
		public Collider collider2;

		public override int GetHashCode ()
		{
			// XOR is symmetric, so (a, b) and (b, a) hash the same, which matches the
			// order-insensitive Equals below.
			return collider1.GetHashCode() ^ collider2.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (!(obj is IgnorePair)) return false;
			return Equals((IgnorePair) obj);
		}

		public bool Equals(IgnorePair other)
		{
			return (other.collider1 == collider1 && other.collider2 == collider2)
				|| (other.collider1 == collider2 && other.collider2 == collider1);
		}
	}

	private static IgnoreCollision _instance;
	/// <summary>
	/// Maps each pair to the Time.time after which it expires. The default Mathf.Infinity gives an
	/// infinite expiry, so such a pair ends only through Nomore or a destroyed collider.
	/// </summary>
	protected Dictionary<IgnorePair, float> ignored = new Dictionary<IgnorePair, float>();

	public static void For(Collider collider1, Collider collider2, float forTime = Mathf.Infinity)
	{
		// Colliders on inactive objects are skipped entirely, so nothing is recorded for them.
		if (!IsColliderValid(collider1) || !IsColliderValid(collider2)) return;
		Physics.IgnoreCollision(collider1, collider2, true);
		// The indexer overwrites any earlier expiry, so calling again resets the timer. Example:
		// at Time.time 10 with forTime 2 the expiry is 12, and Update removes the pair on the
		// first frame after 12.
		Instance.ignored[IgnorePair.For(collider1, collider2)] = Time.time + forTime;
	}
	public static void For(Rigidbody rb1, Rigidbody rb2, float forTime = Mathf.Infinity)
	{
		if (rb1 == null || rb2 == null) return;
		Collider[] col1 = rb1.AttachedColliders(), col2 = rb2.AttachedColliders();
		// Every collider of one body is paired with every collider of the other, so 2 and 3
		// colliders give 6 pairs.
		foreach (Collider c1 in col1) foreach (Collider c2 in col2)	For(c1, c2, forTime);
	}
	public static void For(Rigidbody rb, Collider collider, float forTime = Mathf.Infinity)
	{
		if (rb == null || collider == null) return;
		Collider[] col1 = rb.AttachedColliders();
		foreach (Collider c1 in col1) For(c1, collider, forTime);
	}
	public static void For(Collider collider, Rigidbody rb, float forTime = Mathf.Infinity) { For(rb, collider, forTime); }
	public static void For(GameObject go1, GameObject go2, float forTime = Mathf.Infinity)
	{
		// An object with a rigidbody uses all colliders returned by AttachedColliders. An object
		// without one uses only its single collider property.
		if (go1.rigidbody != null && go2.rigidbody != null)
			For(go1.rigidbody, go2.rigidbody, forTime);
		else if (go1.rigidbody == null && go2.rigidbody == null)
			For(go1.collider, go2.collider, forTime);
		else if (go1.rigidbody != null)
			For(go1.rigidbody, go2.collider, forTime);
		else
			For(go1.collider, go2.rigidbody, forTime);
	}

	public static void Nomore(Collider collider1, Collider collider2)
	{
		if (collider1 == null || collider2 == null) return;
		// The record is removed even when a collider is inactive. The physics flag is reset only
		// when both colliders are active.
		if (IsColliderValid(collider1) && IsColliderValid(collider2)) Physics.IgnoreCollision(collider1, collider2, false);
		Instance.ignored.Remove(IgnorePair.For(collider1, collider2));
	}
	public static void Nomore(Rigidbody rb1, Rigidbody rb2)
	{
		if (rb1 == null || rb2 == null) return;
		Collider[] col1 = rb1.AttachedColliders(), col2 = rb2.AttachedColliders();
		foreach (Collider c1 in col1) foreach (Collider c2 in col2)	Nomore(c1, c2);
	}
	public static void Nomore(Rigidbody rb, Collider collider)
	{
		if (rb == null || collider == null) return;
		Collider[] col1 = rb.AttachedColliders();
		foreach (Collider c1 in col1) Nomore(c1, collider);
	}
	public static void Nomore(Collider collider, Rigidbody rb) { Nomore(rb, collider); }
	public static void Nomore(GameObject go1, GameObject go2)
	{
		if (go1.rigidbody != null && go2.rigidbody != null)
			Nomore(go1.rigidbody, go2.rigidbody);
		else if (go1.rigidbody == null && go2.rigidbody == null)
			Nomore(go1.collider, go2.collider);
		else if (go1.rigidbody != null)
			Nomore(go1.rigidbody, go2.collider);
		else
			Nomore(go1.collider, go2.rigidbody);
	}

	public static bool Ignores(Collider collider1, Collider collider2)
	{
		// A null argument counts as ignored.
		if (collider1 == null || collider2 == null) return true;
		// Reads only the table, not the physics engine. An expired entry still counts until the
		// next Update removes it.
		return Instance.ignored.ContainsKey(IgnorePair.For(collider1, collider2));
	}
	public static bool Ignores(Rigidbody rb1, Rigidbody rb2)
	{
		if (rb1 == null || rb2 == null) return true;
		Collider[] col1 = rb1.AttachedColliders(), col2 = rb2.AttachedColliders();
		// True only if every cross pair is recorded. It is also true when either body has no
		// colliders.
		foreach (Collider c1 in col1) foreach (Collider c2 in col2)	if (!Ignores(c1, c2)) return false;
		return true;
	}
	public static bool Ignores(Rigidbody rb, Collider collider)
	{
		if (rb == null || collider == null) return true;
		Collider[] col1 = rb.AttachedColliders();
		foreach (Collider c1 in col1) if (!Ignores(c1, collider)) return false;
		return true;
	}
	public static bool Ignores(Collider collider, Rigidbody rb) { return Ignores(rb, collider); }
	public static bool Ignores(GameObject go1, GameObject go2)
	{
		if (go1.rigidbody != null && go2.rigidbody != null)
			return Ignores(go1.rigidbody, go2.rigidbody);
		if (go1.rigidbody == null && go2.rigidbody == null)
			return Ignores(go1.collider, go2.collider);
		if (go1.rigidbody != null)
			return Ignores(go1.rigidbody, go2.collider);
		return Ignores(go1.collider, go2.rigidbody);
	}

	/// <summary>
	/// Returns all of the colliders the specified collider is ignoring.
	/// </summary>
	public static IEnumerable<Collider> IgnoredBy(Collider collider)
	{
		if (collider == null) return Enumerable.Empty<Collider>();
		// The query is deferred, so it reflects the table at the time it is enumerated, not at the
		// time of the call.
		return Instance.ignored.Keys
							.Where(ign => ign.collider1 == collider || ign.collider2 == collider)
							.Select(ign => ign.collider1 == collider ? ign.collider2 : ign.collider1);
	}

	public static IgnoreCollision Instance
	{
		get
		{
			// Created on first access and parented under Containers.Singletons.
			if (_instance == null) _instance = new GameObject("IgnoreCollision") { transform = { parent = Containers.Singletons.transform } }.AddComponent<IgnoreCollision>();
			return _instance;
		}
	}

	protected static bool IsColliderValid(Collider collider) { return collider != null && collider.gameObject.activeInHierarchy; }

	protected void Update()
	{
		if (ignored == null || ignored.Count == 0) return;
		// A destroyed collider compares equal to null in Unity, so its pairs expire at once.
		var expired = ignored.Where(pair => Time.time > pair.Value || pair.Key.collider1 == null || pair.Key.collider2 == null).Select(pair => pair.Key);
		if (!expired.Any()) return;
		// ToList copies the keys first, because removing from the dictionary while the lazy query
		// enumerates it would throw.
		foreach (var ign in expired.ToList())
		{
			// Collisions are re-enabled only when both colliders still exist and are active.
			// Otherwise only the record is dropped.
			if (IsColliderValid(ign.collider1) && IsColliderValid(ign.collider2))
				Physics.IgnoreCollision(ign.collider1, ign.collider2, false);
			ignored.Remove(ign);
		}
	}
}
