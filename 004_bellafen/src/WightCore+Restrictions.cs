/*
 * Holds two module restrictions. TimeRestriction comes into effect once the module has stayed
 * enabled for duration seconds and, if reloadTime is finite, lifts reloadTime seconds later. Each
 * enable starts a new timer coroutine and bumps an id so older timers quit. TriggerRestriction
 * switches on entering or leaving a matching trigger, matched by collider reference or by name,
 * and enabledAtStart decides which side counts as in effect.
 */
using UnityEngine;
using EventArgs = System.EventArgs;

// === Restrictions ===
[System.Serializable]
public class TimeRestriction : WightModuleRestriction {

	// Configuration
	public float duration;
	/// <summary>
	/// At infinity the restriction stays in effect once applied.
	/// </summary>
	public float reloadTime = float.PositiveInfinity;

	// State
	protected uint coroutineId;
	private bool _inEffect;


	public override void Initialize(WightCore core) {
		base.Initialize(core);
		IsInEffect = false;
	}

	public override void ModuleLoaded(WightModule module) {
		base.ModuleLoaded(module);
		Module.ModuleEnabled += OnModuleEnabled;
		// Calls the handler once directly so that a module already enabled at load starts timing.
		OnModuleEnabled(Module, null);
	}
	public void OnModuleEnabled(object sender, EventArgs args) {
		// Start a timer
		Core.StartCoroutine(RestrictionCoroutine());
	}

	protected System.Collections.IEnumerator RestrictionCoroutine() {
		// A newer coroutine raises the id, and an older one sees the mismatch and stops, so only
		// the latest timer can apply the block.
		var myId = ++coroutineId;
		var startTime = Time.time;
		// Example: with duration 3 and an enable at time 10, this yields each frame until 13
		// unless the module is disabled or a new timer starts first.
		do {
			yield return null;
		} while (startTime + duration > Time.time && Module.enabled && myId == coroutineId); // Keep going

		// We are done; did something interrupt this?
		if (myId != coroutineId || !Module.enabled) {
			yield break;
		}

		// Apply the block
		IsInEffect = true;
		TriggerRestrictionEffected();

		// Continue on, if we can reload
		if (!float.IsInfinity(reloadTime)) {
			yield return new WaitForSeconds(reloadTime);
			// Only a newer timer cancels the revoke; disabling the module during the reload does
			// not.
			if (myId != coroutineId) {
				yield break;
			}

			// All done!
			IsInEffect = false;
			TriggerRestrictionRevoked();
		}
	}

	public override bool IsInEffect {
		get {
			return _inEffect;
		}
		protected set {
			_inEffect = value;
		}
	}
}

[System.Serializable]
public class TriggerRestriction : WightModuleRestriction {

	// Configuration (Inspector)
	public bool enabledAtStart;
	public string triggerName;
	[System.NonSerialized]
	public Collider triggerCollider;

	// Helpers
	[Helper]
	protected TriggerHelper triggers;

	// Getters
	protected bool IsInTrigger() {
		if (triggerCollider != null) {
			return triggers.IsInTrigger(triggerCollider);
		} else {
			return !string.IsNullOrEmpty(triggerName) && triggers.IsInTrigger(triggerName);
		}
	}

	/// <summary>
	/// The name test is a case-insensitive substring match, so triggerName "door" matches a
	/// collider named "BackDoor2".
	/// </summary>
	protected bool IsTargetTrigger(Collider collider) {
		// Collider match
		if (triggerCollider == collider) {
			return true;
		}
		// Name match
		if (!string.IsNullOrEmpty(triggerName) && collider.name.IndexOf(triggerName, System.StringComparison.OrdinalIgnoreCase) >= 0) {
			return true;
		}

		return false;
	}

	// State
	private bool _inEffect;

	public override void Initialize(WightCore core) {
		base.Initialize(core);

		// Set initial status
		if (IsInTrigger()) {
			IsInEffect = enabledAtStart;
		} else {
			IsInEffect = !enabledAtStart;
		}

		events.Consume<TriggerEventArgs>("TRIGGER_ENTER", OnTriggerEnter, true);
		events.Consume<TriggerEventArgs>("TRIGGER_EXIT", OnTriggerExit, true);
	}

	// Callbacks
	protected void OnTriggerEnter(object sender, TriggerEventArgs args) {
		// Entering sets the effect to enabledAtStart and fires effected or revoked to match, even
		// when the state did not change.
		if (IsTargetTrigger(args.Collider)) {
			IsInEffect = enabledAtStart;
			if (IsInEffect) {
				TriggerRestrictionEffected();
			} else {
				TriggerRestrictionRevoked();
			}
		}
	}

	protected void OnTriggerExit(object sender, TriggerEventArgs args) {
		if (IsTargetTrigger(args.Collider)) {
			IsInEffect = !enabledAtStart;
			if (IsInEffect) {
				TriggerRestrictionEffected();
			} else {
				TriggerRestrictionRevoked();
			}
		}
	}

	public override bool IsInEffect {
		get {
			return _inEffect;
		}
		protected set {
			_inEffect = value;
		}
	}
}
