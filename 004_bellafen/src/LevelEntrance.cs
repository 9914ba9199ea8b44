using UnityEngine;

/// <summary>
/// Where the player enters a level. LevelManager calls Entry on the level's main entrance, or on
/// the savepoint (a subclass) the player restarts at.
/// </summary>
public class LevelEntrance : MonoBehaviour {

	/// <summary>
	/// Place the player at the entrance.
	/// </summary>
	public void Entry () {
		var player = Reference.Player;
		if (player == null) return;
		player.transform.position = PlayerPosition ();
		if (player.rigidbody != null) {
			player.rigidbody.velocity = Vector3.zero;
		}
	}

	protected virtual Vector3 PlayerPosition () {
		return this.transform.position;
	}
}
