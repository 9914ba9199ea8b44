using System;
using UnityEngine;

public class Critter : MonoBehaviour, IHurt {

	private Transform moveTarget;
	protected Transform localMoveTarget;
	private Transform ownTarget;

	private bool isGameOver = false;
	private bool isGameWon = false;
    
	/// <summary>
	/// Register at global events on enable. Might want to register at other
	/// events in deriving classes.
	/// </summary>
	protected void OnEnable() {
		UpdateConsumers(true);
	}
    
	/// <summary>
	/// Unregister from all events on disable
	/// </summary>
	protected void OnDisable() {
		UpdateConsumers(false);
	}

	/// <summary>
	/// Update calls to gobal events to increase performance incase critters
	/// are disabled a lot during play.
	/// </summary>
	/// <param name="register"></param>
	protected void UpdateConsumers(bool register) {
		GlobalEvents.Bus.Consume<EventArgs>("GAME_OVER", GameOverHandler, register);
		GlobalEvents.Bus.Consume<EventArgs>("GAME_WON", GameWonHandler, register);
	}

	/// <summary>
	/// Wether the critter has a target it is supposed to move to. This can be 
	/// the player or an individual target.
	/// </summary>
	public bool HasMoveTarget {
		get {
			// This counts the player or ownTarget as a target, but leaves out localMoveTarget,
			// which MoveTarget still returns.
			return moveTarget != null || HasTarget;
		}
	}

	/// <summary>
	/// The current target the critter is supposed to move to. This can be 
	/// the player or an individual target.
	/// </summary>
	public Transform MoveTarget {
		// Priority: explicit moveTarget, then localMoveTarget, then Target (own target, then the
		// player).
		get {
			if (moveTarget != null) {
				return moveTarget;
			}
			// don't use HasTarget because it might not match what we'd return
			// on the next lines
			if (localMoveTarget != null) {
				return localMoveTarget;
			}
			return Target;
		}
		set {
			moveTarget = value;
		}
	}

	/// <summary>
	/// Wether the critter has an individual target at the moment.
	/// If true, Target will not return null.
	/// </summary>
	public bool HasTarget {
		get {
			return Reference.Player != null || ownTarget != null;
		}
	}

	/// <summary>
	/// The individual target of this critter instance, defaults to Reference.Player.
	/// </summary>
	public Transform Target {
		get {
			if (ownTarget != null) {
				return ownTarget;
			}
			if (Reference.Player != null) {
				return Reference.Player.transform;
			}
			return null;
		}
		set {
			ownTarget = value;
		}
	}

	/// <summary>
	/// Wether the game is over.
	/// If false, it doesn't mean the game is not over.
	/// Important for timed state transitions.
	/// </summary>
	public bool IsGameOver {
		get {
			return isGameOver;
		}
	}

	private void GameOverHandler(object sender, EventArgs args) {
		// The flag is set before the validity check, so destroyed or disabled critters still
		// record game over.
		isGameOver = true;
		// Game Over event remains in the queue when the instance is destroyed,
		// which leads to an error because the script is not working on a game object.
		if (this == null || !enabled || !gameObject.activeInHierarchy) return;

		OnGameOver();
	}

	/// <summary>
	/// Called when game over event is called
	/// </summary>
	protected virtual void OnGameOver() {
	}

	/// <summary>
	/// Wether the game is won.
	/// If false it does not mean the game is won
	/// Important for timed state transitions.
	/// </summary>
	protected bool IsGameWon {
		get {
			return isGameWon;
		}
	}

	private void GameWonHandler(object sender, EventArgs args) {
		// As with game over, the flag is set even when OnGameWon is skipped.
		isGameWon = true;
		if (this == null || !enabled || !gameObject.activeInHierarchy) return;

		OnGameWon();
	}

	/// <summary>
	/// Called when a GameWon event is recieved
	/// </summary>
	protected virtual void OnGameWon() {
	}

	/// <summary>
	/// The jobs the critters of the third part override; the engine calls the messages among
	/// them (Start, Update, OnCollisionEnter, OnPickup, OnDrop) on the deriving class.
	/// </summary>
	public virtual void Start() {}
	public virtual void Update() {}
	public virtual void OnCollisionEnter(Collision collision) {}
	public virtual void OnPickup() {}
	public virtual void OnDrop() {}
	public virtual void OnShoot(GameObject creator) {}
	public virtual void Restart() {}
	public virtual void Thrust() {}
	public virtual void ResetTimer() {}
	public virtual System.Collections.IEnumerator Fire() { yield break; }
	public virtual System.Collections.IEnumerator Die() { yield break; }
	public virtual System.Collections.IEnumerator Die(MonoBehaviour sender, HurtType type) { yield break; }
	public virtual System.Collections.IEnumerator Flee() { yield break; }
	public virtual System.Collections.IEnumerator Activate() { yield break; }
	public virtual System.Collections.IEnumerator Strike() { yield break; }
	public virtual System.Collections.IEnumerator KnockedOut() { yield break; }

    #region Hurt system
    public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type) {
		return HurtResponse.None;
	}
    #endregion
}
