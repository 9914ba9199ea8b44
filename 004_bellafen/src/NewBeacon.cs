using UnityEngine;

/// <summary>
/// A sphere of radius around its position that attracts (positive priority) or repels (negative
/// priority) wights and their targets (see BeaconMovementBehaviour, BeaconTargetBehaviour).
/// </summary>
public class NewBeacon : MonoBehaviour
{
	public float radius = 5f;
	public int priority = 1;

	public bool InBeacon(Vector3 position)
	{
		return (position - transform.position).sqrMagnitude < radius * radius;
	}

	public bool InBeacon(StrangeObject so)
	{
		return so != null && InBeacon(so.transform.position);
	}

	/// <summary>
	/// 1 at the centre, falling to 0 at the radius and outside.
	/// </summary>
	public float InBeaconStrength(Vector3 position)
	{
		return Mathf.Clamp01(1f - (position - transform.position).magnitude / radius);
	}
}
