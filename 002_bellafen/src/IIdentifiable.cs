using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component that declares identities for Relations and can be kept in the StrangeIndex.
/// </summary>
public interface IIdentifiable : ILinearIndexObject {
	bool IsAlive { get; }
	Transform Target { get; }
	Collider[] Colliders { get; }

	void ClearColliders ();

	IEnumerable<string> GetIdentities ();
}
