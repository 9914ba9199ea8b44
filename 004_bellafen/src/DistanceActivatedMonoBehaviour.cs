using UnityEngine;

/// <summary>
/// Wakes while the player is within activeDistance and sleeps again when the player leaves,
/// so far away parts cost nothing. Start puts it in the state that fits the player's place.
/// </summary>
public class DistanceActivatedMonoBehaviour : MonoBehaviour
{
	public float activeDistance = 20;

	private bool isAwake;
	private bool started;

	public bool IsAwake {
		get {
			return isAwake;
		}
	}

	protected virtual void Start() {
		started = true;
		isAwake = PlayerIsNear();
		if (isAwake) {
			OnWakeUp();
		} else {
			OnSleep();
		}
	}

	protected virtual void Update() {
		if (!started) return;
		bool near = PlayerIsNear();
		if (near == isAwake) return;
		isAwake = near;
		if (near) {
			OnWakeUp();
		} else {
			OnSleep();
		}
	}

	private bool PlayerIsNear() {
		if (Reference.Player == null) return false;
		return (Reference.Player.transform.position - transform.position).sqrMagnitude <= activeDistance * activeDistance;
	}

	protected virtual void OnWakeUp() {
	}

	protected virtual void OnSleep() {
	}
}
