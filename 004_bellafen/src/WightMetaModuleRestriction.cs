/*
 * Combines child restrictions into one that is in effect while at least one child is. Children can
 * only be added after this restriction is initialized. Each child is initialized with the same
 * core if needed, and its effected and revoked events update IsInEffect. The setter raises this
 * restriction's own events only on an actual change. ModuleLoaded is forwarded only to children
 * present at that time.
 */
using System.Collections.Generic;
using System;
using System.Linq;

public class WightMetaModuleRestriction : WightModuleRestriction {
	protected bool _isInEffect;

	protected HashSet<WightModuleRestriction> restrictions = new HashSet<WightModuleRestriction>();

	public override bool IsInEffect {
		get {
			return _isInEffect;
		}

		protected set {
			// Ignoring unchanged values stops repeated child events from raising
			// RestrictionEffected again.
			if (value == _isInEffect) {
				return;
			}

			_isInEffect = value;

			if (_isInEffect) {
				TriggerRestrictionEffected();
			} else if(!_isInEffect) {
				TriggerRestrictionRevoked();
			}
		}
	}

	protected void UpdateInEffect() {
		foreach (WightModuleRestriction restriction in restrictions) {
			// see if at least one restriction is in effect
			if (restriction.IsInEffect) {
				IsInEffect = true;
				return;
			}
		}

		IsInEffect = false;
	}

	public override void ModuleLoaded(WightModule module) {
		base.ModuleLoaded(module);

		foreach (WightModuleRestriction restriction in restrictions) {
			restriction.ModuleLoaded(module);
		}
	}

	public void AddRestriction(WightModuleRestriction restriction) {
		if (IsInitialized == false) {
			throw new Exception("Cannot add restriction to unitialized meta restriction.");
		}

		// HashSet.Add returns false for a child already present, so it is never subscribed twice.
		if (restrictions.Add(restriction)) {
			if (restriction.IsInitialized == false) {
				restriction.Initialize(Core);
			}

			restriction.RestrictionEffected += ChildRestrictionEffected;
			restriction.RestrictionRevoked += ChildRestrictionRevoked;

			// Adding can only switch the combined state on, e.g. off plus a child in effect gives
			// on.
			IsInEffect = IsInEffect || restriction.IsInEffect;
		}
	}

	public void RemoveRestriction(WightModuleRestriction restriction) {
		if (restrictions.Remove(restriction)) {
			restriction.RestrictionEffected -= ChildRestrictionEffected;
			restriction.RestrictionRevoked -= ChildRestrictionRevoked;

			UpdateInEffect();
		}
	}

	public void RemoveRestriction(Func<WightModuleRestriction, bool> match) {
		// Copied to a list first, so removal does not change the set while it is being enumerated.
		var toRemove = restrictions.Where(match).ToList();
		foreach (var res in toRemove) {
			RemoveRestriction(res);
		}
	}

	public IEnumerable<WightModuleRestriction> ChildRestrictions() {
		return restrictions;
	}

	protected void ChildRestrictionEffected(WightModuleRestriction restriction) {
		IsInEffect = true;
	}

	protected void ChildRestrictionRevoked(WightModuleRestriction restriction) {
		// One child's revocation needs a rescan, since other children may still be in effect.
		UpdateInEffect();
	}
}
