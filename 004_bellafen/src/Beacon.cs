using UnityEngine;

/// <summary>
/// A place that pulls or pushes a wight (see BeaconBehavior): it reaches maxDistance, and a wight
/// within bestDistance has arrived.
/// </summary>
public class Beacon : MonoBehaviour
{
	public float maxDistance = 10f;
	public float bestDistance = 2f;
}
