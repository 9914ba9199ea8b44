using UnityEngine;

/// <summary>
/// The collider is required for OnTriggerEnter to fire.
/// </summary>
[RequireComponent (typeof(Collider))] // Triggers can still be disabled
public class Savepoint : LevelEntrance {

	/// <summary>
	/// Objects to disable when savepoint starts, before all restores have ran (not to enable again when they run!).
	/// </summary>
	public GameObject[] disable;
	/// <summary>
	/// Objects to enable when savepoint starts, before all restores have ran (not to disable again when they run!).
	/// </summary>
	public GameObject[] enable;
	/// <summary>
	/// Calls a OnRestore message on these objects each time the savepoint is entered. This allows you to e.g. trigger
	/// scripted events.
	/// </summary>
	public GameObject[] sendMessage;

	protected bool isRestored = false;

	/// <summary>
	/// A child named PlayerPosition, when present, overrides the spawn point.
	/// </summary>
	override protected Vector3 PlayerPosition () {
		var posTransform = this.transform.FindChild ("PlayerPosition");
		if (posTransform != null) {
			return posTransform.position;
		}
		return this.transform.position;
	}

	/// <summary>
	/// Restore the savepoint.
	/// </summary>
	public void Restore () {
		// A savepoint applies its effects once per scene instance, even though EnterLevel may
		// restore it alongside later ones.
		if (this.isRestored) return;
		this.isRestored = true;

		foreach (var obj in disable) {
			if (obj == null) continue;
			obj.SetActive (false);
		}
		foreach (var obj in enable) {
			if (obj == null) continue;
			obj.SetActive (true);
		}
		foreach (var obj in sendMessage) {
			if (obj == null) continue;
			obj.SendMessage ("OnRestore");
		}
	}

	void OnTriggerEnter (Collider other) {
		if (Relations.Is(other.gameObject, "player")) {
			LevelManager.SharedInstance.TriggerSavepoint (this);
		}
	}
}
