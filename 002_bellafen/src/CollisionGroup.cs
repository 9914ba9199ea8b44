using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Register colliders of an object under a certain name. Can be used to ignore
/// collision between object by putting the name of the group to ignore
/// into the ignoreGroups field.
/// </summary>
public class CollisionGroup : MonoBehaviour {

	public string groupName;

	public string ignoreGroups;

	/// <summary>
	/// The colliders the group has
	/// </summary>
	protected Collider[] colliders;

	/// <summary>
	/// The splitted ignoreGroups.
	/// </summary>
	protected string[] splitGroups;

	protected static string[] Splitter = new [] { ", ", "," };

	/// <summary>
	/// The group registry
	/// </summary>
	protected static Dictionary<string, List<Collider>> groups = new Dictionary<string, List<Collider>>(StringComparer.OrdinalIgnoreCase);

	/// <summary>
	/// Event fired when a group changes
	/// (string groupName, bool added, Collider[] changedColliders)
	/// </summary>
	public static FEvent<string, bool, Collider[]> GroupChanged = new FEvent<string, bool, Collider[]>();


	#region Lifetime

	protected void OnEnable() {

		// Colliders and split groups are cached on the first enable, so children added later are
		// not picked up.
		if (colliders == null) {
			colliders = GetComponentsInChildren<Collider>();
		}

		if (splitGroups == null && !string.IsNullOrEmpty(ignoreGroups)) {
			splitGroups = ignoreGroups.SplitCommaSeparated();
		}

		if (colliders.Length > 0) {

			if (!string.IsNullOrEmpty(groupName)) {
				Register(groupName, colliders);
			}

			if (splitGroups != null) {
				foreach (var splitGroup in splitGroups) {
					IgnoreCollisions(splitGroup, true, colliders);
				}
				// Listening to group changes lets colliders registered later in an ignored group
				// be ignored as well.
				GroupChanged += UpdateIgnore;
			}
		}
	}

	protected void OnDisable() {

		if (colliders != null && colliders.Length > 0) {

			if (!string.IsNullOrEmpty(groupName)) {
				Remove(groupName, colliders);
			}

			if (splitGroups != null) {
				foreach (var splitGroup in splitGroups) {
					IgnoreCollisions(splitGroup, false, colliders);
				}
				// Ignores are undone before the listener is removed. Colliders that are disabled
				// or inactive at that point are skipped by IgnoreCollisions.
				GroupChanged -= UpdateIgnore;
			}
		}
	}

	protected void UpdateIgnore(string groupName, bool added, Collider[] changedColliders) {

		// The group name match uses the array's default string comparison, while the registry
		// itself ignores case.
		if (!splitGroups.Contains(groupName)) return;

		IgnoreCollisions(added, colliders, changedColliders);
	}

	#endregion
	#region API

	/// <summary>
	/// Assign the given collider to the named group
	/// </summary>
	public static void Register(string groupName, Collider[] colliders) {
		if (!groups.ContainsKey(groupName)) {
			groups[groupName] = new List<Collider>();
		}

		// The same colliders can be added more than once. Remove takes out every copy.
		groups[groupName].AddRange(colliders);

		// Listeners get only the changed colliders, not the whole group.
		if (GroupChanged.HasListeners) {
			GroupChanged.Fire(groupName, true, colliders);
		}
	}

	/// <summary>
	/// Remove the given colliders from the named group
	/// </summary>
	public static void Remove(string groupName, Collider[] colliders) {
		if (!groups.ContainsKey(groupName)) return;
		
		groups[groupName].RemoveAll(cldr => colliders.Contains(cldr));

		if (GroupChanged.HasListeners) {
			GroupChanged.Fire(groupName, false, colliders);
		}
	}

	/// <summary>
	/// Ignore/reactivate collisions of the passed collider with the
	/// named group.
	/// </summary>
	public static void IgnoreCollisions(string groupName, bool ignore, params Collider[] colliders) {
		if (!groups.ContainsKey(groupName) || groups[groupName].Count == 0) return;

		IgnoreCollisions(ignore, colliders, groups[groupName]);
	}

	/// <summary>
	/// Ignore/reactivate collisions two sets of colliders
	/// </summary>
	public static void IgnoreCollisions(bool ignore, IEnumerable<Collider> colliders1, IEnumerable<Collider> colliders2) {
		foreach (var cldr1 in colliders1) {
			// Disabled, inactive or destroyed colliders on either side are skipped, so neither an
			// ignore nor its reversal is applied to them.
			if (cldr1 == null || !cldr1.enabled || !cldr1.gameObject.activeInHierarchy) continue;

			foreach (var cldr2 in colliders2) {
				if (cldr2 == null || !cldr2.enabled || !cldr2.gameObject.activeInHierarchy) continue;
				
				if (ignore) {
					// An infinite duration keeps the ignore until Nomore is called.
					IgnoreCollision.For(cldr1, cldr2, Mathf.Infinity);
				} else {
					IgnoreCollision.Nomore(cldr1, cldr2);
				}
			}
		}
	}

	#endregion
}
