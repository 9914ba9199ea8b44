/*
 * Keeps this object's collider, or all of its rigidbody's colliders, from colliding with the
 * current player. It follows player changes through Reference.PlayerChanged while enabled.
 */
using UnityEngine;

public class IgnoreCollisionWithPlayer : MonoBehaviour {
	
	
	protected void OnEnable() {
		// The current player is handled first, and only then is the handler subscribed.
		PlayerChanged();
		
		Reference.PlayerChanged += PlayerChanged;
	}
	protected void OnDisable() {
		if(currentPlayer != null) {
			if(ignoreAllRigidbodyColliders) {
				IgnoreCollision.Nomore(gameObject.rigidbody, currentPlayer.rigidbody);
			}
			else {
				IgnoreCollision.Nomore(collider, currentPlayer.rigidbody);
			}
			currentPlayer = null;
		}
		
		Reference.PlayerChanged -= PlayerChanged;
	}
	
	protected void PlayerChanged() {
		// The ignore set up for the previous player is lifted before the new player is handled, so
		// an old player does not keep passing through.
		if(currentPlayer != null) {
			if(ignoreAllRigidbodyColliders) {
				IgnoreCollision.Nomore(gameObject.rigidbody, currentPlayer.rigidbody);
			}
			else {
				IgnoreCollision.Nomore(collider, currentPlayer.rigidbody);
			}
		}
		
		if(Reference.Player != null) {
			if(ignoreAllRigidbodyColliders) {
				IgnoreCollision.For(gameObject.rigidbody, Reference.Player.rigidbody);
			}
			else {
				IgnoreCollision.For(collider, Reference.Player.rigidbody);
			}
		}
		// The player is recorded so that the next change or OnDisable lifts the ignore from that
		// same player.
		currentPlayer = Reference.Player;
	}
	
	
	protected GameObject currentPlayer;
	public bool ignoreAllRigidbodyColliders;
}
