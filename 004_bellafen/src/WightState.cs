/*
 * Describes one named state of a wight as a list of module configs, each with an identifier,
 * serialized restrictions and an enabled flag. Awake rebuilds restrictions from the serialized
 * data, Initialize gives every config a fresh meta restriction bound to the core, and the state
 * registers with StateHelper on component enable and removes itself on disable. AddModule and
 * SetModuleEnabled change the list at runtime and notify StateHelper.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

public class WightState : WightComponent {
	
	[Serializable]
	public class StateModuleConfig {
		public string identifier;
		/// <summary>
		/// Falls back to the module's name, then to an empty string; HasModule compares this value
		/// ignoring case.
		/// </summary>
		public string Identifier { get { 
				if (!string.IsNullOrEmpty(identifier)) {
					return identifier;
				}
				else if (module != null) {
					return module.name;
				}
				else {
					return string.Empty;
				}
			} set {
				identifier = value;
			} }
		public WightModule module;
		public UnitySerializer.SerializedValue serializedRestrictions;

		/// <summary>
		/// Not serialized: restrictions are rebuilt from serializedRestrictions in Awake, and
		/// metaRestriction is created in Initialize or AddModule.
		/// </summary>
		[NonSerialized]
		public List<WightModuleRestriction> restrictions;

		[NonSerialized]
		public WightMetaModuleRestriction metaRestriction;

		public bool enabled = true;
	}
	
	public string stateName;
	
	public List<StateModuleConfig> modules;
	
	[Helper]
	protected StateHelper states;
	
	[Helper]
	protected ModuleHelper moduleHelper;
	
	public StateModuleConfig AddModule(WightModule module, string identifier = null) {
		if (!IsInitialized) {
			throw new Exception("Cannot add module to uninitialized state.");
		}
		
		identifier = identifier ?? module.name;
		// A duplicate identifier, compared ignoring case, returns null and leaves the list
		// unchanged.
		if (HasModule(identifier)) {
			return null;
		}

		var config = new StateModuleConfig {
			module = module,
			identifier = identifier ?? module.name
		};

		config.metaRestriction = new WightMetaModuleRestriction();
		config.metaRestriction.Initialize(Core);

		modules.Add(config);

		states.AddedModule(this, config);

		return config;
	}
	
	public bool HasModule(string identifier) {
		return modules.Any(c => c.Identifier.EqualsIgnoreCase(identifier));
	}
	
	public void SetModuleEnabled(StateModuleConfig config, bool setEnabled) {
		// Before helpers are injected, only the flag is stored.
		if (states == null) {
			config.enabled = setEnabled;
			return;
		}
		
		if (config.enabled == setEnabled) {
			return;
		}
		
		config.enabled = setEnabled;
		
		// A module is loaded or unloaded immediately only for the current state or the "base"
		// state, and only when its loaded status differs from the new flag.
		if (states.CurrentState == this || stateName.EqualsIgnoreCase("base")) {
			if (setEnabled != moduleHelper.IsModuleLoaded(config.Identifier)) {
				if (setEnabled) {
					states.LoadModule(config);
				}
				else {
					states.UnloadModule(config);
				}
			}
		}
	}

	protected override void Awake() {
		base.Awake();
		
		foreach (StateModuleConfig mod in modules) {
			if (mod.serializedRestrictions != null) {
				var restrictions = UnitySerializer.SharedInstance.Deserialize(mod.serializedRestrictions);
				// Only a result holding exactly one element is accepted; otherwise restrictions
				// stays null.
				if (restrictions != null && restrictions.Length == 1) {
					mod.restrictions = (List<WightModuleRestriction>)restrictions[0];
				}
			}
		}
	}
	
	public override void Initialize() {
		base.Initialize();
		
		foreach (StateModuleConfig mod in modules) {
			mod.metaRestriction = new WightMetaModuleRestriction();
			mod.metaRestriction.Initialize(Core);
		}
	}
	
	protected override void OnComponentEnable() {
		base.OnComponentEnable();
		states.RegisterState(this);
	}
	
	protected override void OnDisable() {
		base.OnDisable();
		
		// states can still be null here if the component is disabled before injection.
		if (states != null) {
			states.RemoveState(this);
		}
	}
	
	public override string ToString() {
		return string.Format("WightState ({0})", stateName);
	}
}
