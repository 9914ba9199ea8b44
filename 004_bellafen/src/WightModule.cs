/*
 * Makes this component a source of actions that ActionHelper can find by type, and links it to the
 * nearest WightCore so it can be set up. RegisterAction stores actions under their type, ignoring
 * case; GetAction normalizes the asked-for type with WightAction.ActionType before the lookup. A
 * module with no parent buffers setup requests until Quickstart hands them to its core; a module
 * under a parent forwards them at once. IsInitialized survives OnDisable while IsLoaded is
 * cleared, so a re-enabled module registers with ModuleHelper again and waits to be loaded again.
 */
using System.Linq;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WightModule : MonoBehaviour, IWightActionProvider, IWightComponent, IWightModule {
	public WightCore Core { get; set; }
	public WightModule Module { get; set; }
	public bool IsReady { get { return enabled && gameObject.activeInHierarchy; } }
	
	public bool IsInitialized { get; protected set; }
	public bool IsLoaded { get; protected set; }

	public string categories;
	
	[Serializable]
	public class SettingConfig {
		public int configId;
		public string name;
		public List<string> paths = new List<string>();
	}
	
	public List<SettingConfig> settings;
	public int lastConfigId;
	
	public UnitySerializer.SerializedValue serializedRestrictions;

	[NonSerialized]
	public List<WightModuleRestriction> restrictions;

	[NonSerialized]
	public string[] categoryArray;
	
	/// <summary>
	/// Builds the category array once from the comma-separated categories plus this object's name,
	/// then reuses it while it is non-empty. For example, "enemy,flying" on "Bat" gives
	/// "enemy,flying,Bat". Returns true on the first requested category found, and false when none
	/// are passed.
	/// </summary>
	public bool IsInCategory(params string[] inCategories) {
		if (categoryArray == null || categoryArray.Length == 0) {
			string cs = categories;
			if (!string.IsNullOrEmpty(cs)) {
				cs = cs + "," + name;
			}
			else {
				cs = name;
			}

			categoryArray = cs.SplitCommaSeparated();
		}

		foreach (string cat in inCategories) {
			if (categoryArray.Contains(cat, Relations.Comparer)) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Climbs from this transform through its parents and keeps the first WightCore found; an
	/// already set Core is kept.
	/// </summary>
	protected void LookForCore() {
		if (Core == null) {
			Transform trans = transform;
			do {
				Core = trans.GetComponent<WightCore>();
				trans = trans.parent;
			}
			while (trans != null && Core == null);
		}
	}
	
	public void Quickstart(WightCore core) {
		if (Core == null) {
			Core = core;
		}
		
		// Initialize sets IsInitialized before calling here, so a module is not enqueued a second
		// time.
		if (!IsInitialized && Core != null) {
			Core.EnqueueForSetup(this);
		}
		
		if (setupQueue != null) {
			foreach (IWightComponent comp in setupQueue) {
				Core.EnqueueForSetup(comp, this);
			}

			setupQueue = null;
		}
	}
	
	protected List<IWightComponent> setupQueue;
	
	/// <summary>
	/// A root module has no parent to climb to a core, so requests wait in setupQueue until
	/// Quickstart flushes them.
	/// </summary>
	public void EnqueueForSetup(IWightComponent comp) {
		if (transform.parent == null) {
			if (setupQueue == null) {
				setupQueue = new List<IWightComponent>(16);
			}
			
			setupQueue.Add(comp);
		}
		else {
			LookForCore();
			
			if (Core != null) {
				Core.EnqueueForSetup(comp, this);
			}
		}
	}
	
	/// <summary>
	/// Returns the list only when deserialization yields exactly one object, otherwise null; the
	/// restrictions field is not assigned here.
	/// </summary>
	public List<WightModuleRestriction> LoadRestrictions() {
		if (serializedRestrictions != null) {
			var restrictions = UnitySerializer.SharedInstance.Deserialize(serializedRestrictions);
			if (restrictions != null && restrictions.Length == 1) {
				return (List<WightModuleRestriction>)restrictions[0];
			}
		}

		return null;
	}
	
	public void Initialize() {
		IsInitialized = true;
		
		modules.RegisterModule(this);
		
		Quickstart(Core);
	}
	
	public void Load() {
		IsLoaded = true;
	}
	
	public event EventHandler ModuleEnabled;
	public event EventHandler ModuleDisabled;
		
	[HelperAttribute]
	protected ActionHelper actions;
	[HelperAttribute]
	protected ModuleHelper modules;
	protected Dictionary<string, IWightAction> registeredActions = new Dictionary<string, IWightAction>(StringComparer.OrdinalIgnoreCase);
	
	protected void OnEnable() {
		LookForCore();
		
		if (IsInitialized) {
			modules.RegisterModule(this);
		}
		
		if (Core != null) {
			Core.EnqueueForSetup(this);
		}
		
		if (ModuleEnabled != null) {
			ModuleEnabled(this, null);
		}
	}
	
	protected void OnDisable() {
		if (ModuleDisabled != null) {
			ModuleDisabled(this, null);
		}
		
		if (modules != null) {
			modules.RemoveModule(this);
		}
		
		IsLoaded = false;
	}
		
	public void RegisterAction(IWightAction action) {
		// The first action registered for a type wins; later ones with the same type are ignored.
		if (!registeredActions.ContainsKey(action.Type)) {
			registeredActions[action.Type] = action;
		}
	}
	
	public void RemoveAction(IWightAction action) {
		foreach (KeyValuePair<string, IWightAction> pair in registeredActions) {
			if (pair.Value == action) {
				registeredActions.Remove(pair.Key);
				actions.FinishAction(action);
				// Stops the loop right after the removal, because going on would enumerate a
				// dictionary that has just been modified.
				break;
			}
		}
	}
	
	public IWightAction GetAction(string type, WightCore core) {
		type = WightAction.ActionType(type);
		if (registeredActions.ContainsKey(type)) {
			return registeredActions[type];
		}

		return null;
	}
}
