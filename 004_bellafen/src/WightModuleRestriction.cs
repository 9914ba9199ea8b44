/*
 * Base restriction. Initialize marks it initialized, stores the core and passes itself to
 * Core.Inject, and ModuleLoaded records the module. Subclasses report state through IsInEffect,
 * which is always false here, and announce changes through the two trigger methods.
 */
using UnityEngine;
using System;

[Serializable]
public class WightModuleRestriction {
	[HelperAttribute]
	protected EventHelper events;
	
	public event Action<WightModuleRestriction> RestrictionEffected;
	public event Action<WightModuleRestriction> RestrictionRevoked;

	protected WightCore Core { get; private set; }
	protected WightModule Module { get; private set; }

	public bool IsInitialized { get; private set; }

	public virtual void Initialize(WightCore core) {
		IsInitialized = true;

		Core = core;
		Core.Inject(this);
	}

	public virtual void ModuleLoaded(WightModule module) {
		Module = module;
	}

	protected void TriggerRestrictionEffected() {
		if (RestrictionEffected != null) {
			RestrictionEffected(this);
		}
	}

	protected void TriggerRestrictionRevoked() {
		if (RestrictionRevoked != null) {
			RestrictionRevoked(this);
		}
	}

	public virtual bool IsInEffect {
		get {
			return false;
		}

		protected set {
			// Subclasses that set IsInEffect must override this setter.
			throw new Exception("IsInEffect setter not implemented.");
		}
	}
}
