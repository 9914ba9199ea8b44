/*
 * Coordinates a wight. It owns helpers keyed by type, configs keyed by type and actions keyed by
 * type name, and exposes all of them through IWight. Components queued by EnqueueForSetup are
 * handled in ProcessSetupQueue, which initializes the core (creating its helpers), injects
 * [Helper] fields, initializes ready components, then loads the core and ready components.
 * OnEnable runs this setup and loads the start states; FixedUpdate runs it again and holds the
 * wight in initialState. Pickup, drop, throw and hurt notifications are republished as events, but
 * only while the core is loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Resolves an action by type name; the core's own implementation returns null when nothing is
/// registered under that name.
/// </summary>
public interface IWightActionProvider {
	IWightAction GetAction(string type, WightCore core);
}

/// <summary>
/// Public surface of a wight: identity, hitpoints, per-type configs and helpers, actions, and state
/// loading.
/// </summary>
public interface IWight {
	Identity Identity { get; }
	int Hitpoints { get; set; }
	
	bool HasConfig(Type configType);
	void RegisterConfig(IWightConfig config);
	void RemoveConfig(IWightConfig config);
	
	IWightConfig GetConfig(Type configType);
	TConfig GetConfig<TConfig>() where TConfig : IWightConfig;
	
	THelper GetHelper<THelper>() where THelper : WightHelper, new();
	WightHelper GetHelper(Type type);
	
	void RegisterAction(IWightAction action);
	void RemoveAction(IWightAction action);
	IWightAction GetAction(string type, WightCore core);
	
	WightActionContext ExecuteAction(string type);
	WightActionContext ExecuteAction(string type, params object[] parameters);
	WightActionContext ExecuteAction(string type, IWightComponent callingComponent, params object[] parameters);
	WightActionContext ExecuteAction(string type, WightActionContext callingContext, params object[] parameters);
	IEnumerator ExecuteActionAndWait(string type, params object[] parameters);
	
	void PreloadState();
	void LoadState(string stateName);
}

public class WightCore : MonoBehaviour, IWightActionProvider, IWight, IWightModule {
	
	/// <summary>
	/// Raised at the start of OnEnable and OnDisable with null EventArgs.
	/// </summary>
	public event EventHandler CoreEnabled;
	public event EventHandler CoreDisabled;
	
	/// <summary>
	/// Relayed from Update and FixedUpdate; CoreFixedUpdate is raised only after setup processing
	/// and the state check.
	/// </summary>
	public event Action CoreUpdate;
	public event Action CoreFixedUpdate;
	
	public bool IsInitialized { get; protected set; }
	public bool IsLoaded { get; protected set; }
	
	/// <summary>
	/// Loaded on enable and restored each FixedUpdate whenever another state is current; when
	/// empty, the first current state seen is adopted instead.
	/// </summary>
	public string initialState = "active";
	
	/// <summary>
	/// Read only in Awake, where they decide whether a CollisionSensor and a HurtSensor are added.
	/// </summary>
	public bool wantsCollision = true;
	public bool wantsHurt = true;
	
	/// <summary>
	/// Assigned in Initialize and null until then, so any method that uses them needs an
	/// initialized core.
	/// </summary>
	protected ActionHelper actions;
	protected StateHelper states;
	protected EventHelper events;

	/// <summary>
	/// A component waiting for setup, paired with the module it belongs to, which may be null.
	/// </summary>
	protected struct SetupPair {
		public IWightComponent comp;
		public WightModule module;
	}
	protected List<SetupPair> setupQueue = new List<SetupPair>(16);

	/// <summary>
	/// At most one config per runtime type; RegisterConfig ignores a second config of the same
	/// type.
	/// </summary>
	protected Dictionary<Type, IWightConfig> configs = new Dictionary<Type, IWightConfig>();
	/// <summary>
	/// Created on demand by GetHelper, one per type; this class never removes entries.
	/// </summary>
	protected Dictionary<Type, WightHelper> helpers = new Dictionary<Type, WightHelper>();
	/// <summary>
	/// Keyed by action type name, and the first registration for a name wins.
	/// </summary>
	protected Dictionary<string, IWightAction> registeredactions = new Dictionary<string, IWightAction>();
	
	/// <summary>
	/// Created in Initialize through EventHelper.Publish and fired by OnPickup, OnDrop, OnThrow and
	/// OnHurtSent.
	/// </summary>
	protected EventPublication<EventArgs> WightPickedUp;
	protected EventPublication<EventArgs> WightDropped;
	protected EventPublication<EventArgs> WightThrown;
	protected EventPublication<EventArgs> HurtSent;
	
	protected void Awake() {
		// A kinematic rigidbody disables the core here, and the rest of Awake, including sensor
		// setup and module deactivation, is skipped.
		if (GetComponent<Rigidbody>() != null) {
			if (GetComponent<Rigidbody>().isKinematic) {
				enabled = false;
			}
		}
		
		if (!enabled) {
			return;
		}
		
		// add base components if missing
		if (wantsCollision && GetComponent<CollisionSensor>() == null) {
			// The CollisionSensor is added only when the object has a Collider or a Rigidbody.
			if (GetComponent<Collider>() != null || GetComponent<Rigidbody>() != null) {
				gameObject.AddComponent<CollisionSensor>();
			}
		}
		
		if (wantsHurt && GetComponent<HurtSensor>() == null) {
			gameObject.AddComponent<HurtSensor>();
		}
		
		// Child modules start inactive; states activate them later. GetComponentsInChildren
		// includes the core's own object, hence the skip.
		WightModule[] modules = GetComponentsInChildren<WightModule>();
		foreach (WightModule module in modules) {
			if (module.gameObject != gameObject) {
				module.gameObject.SetActive(false);
			}	
		}
	}
	
	/// <summary>
	/// Queued components are handled on the next OnEnable or FixedUpdate, or by PreloadState, which
	/// initializes them without loading.
	/// </summary>
	public void EnqueueForSetup(IWightComponent comp) {
		EnqueueForSetup(comp, null);
	}
	
	public void EnqueueForSetup(IWightComponent comp, WightModule module) {
		setupQueue.Add(new SetupPair { comp = comp, module = module });
	}
	
	/// <summary>
	/// Works in phases over a snapshot of the queue: core Initialize, injection into every queued
	/// component, then Core and Module assignment plus Initialize for each one, then core Load and
	/// component Load. Components that are not IsReady still get Core and Module but skip
	/// Initialize and Load, and because the snapshot is not re-queued, later calls do not revisit
	/// them.
	/// </summary>
	protected void ProcessSetupQueue(bool initializeOnly = false) {
		// If nothing is queued, this exits only when the core is already initialized and loaded;
		// otherwise an empty queue still runs those core steps.
		if (IsInitialized && IsLoaded && setupQueue.Count == 0) {
			return;
		}
		
		// steal the queue
		SetupPair[] queue = setupQueue.ToArray();
		setupQueue.Clear();
		
		// initialize core if not yet done
		if (!IsInitialized) {
			Initialize();
		}
		
		// inject objects. cannot be mixed with loading, as injected helpers should get the chance to initialize first.
		foreach (SetupPair pair in queue) {
			Inject(pair.comp);
		}
		
		// initialize queued objects
		foreach (SetupPair pair in queue) {
			pair.comp.Core = this;
			pair.comp.Module = pair.module;

			if (!pair.comp.IsInitialized && pair.comp.IsReady) {
				pair.comp.Initialize();
			}
		}
		
		if (initializeOnly) {
			return;
		}
		
		// load core if not yet done
		if (!IsLoaded) {
			Load();
		}
		
		foreach (SetupPair pair in queue) {
			if (!pair.comp.IsLoaded && pair.comp.IsReady) {
				pair.comp.Load();
			}
		}
	}
	protected void OnEnable() {
		if (CoreEnabled != null) {
			CoreEnabled(this, null);
		}

		// True only if the core was unloaded before this enable, e.g. after OnDisable cleared
		// IsLoaded, so the start states load once per enable cycle.
		bool ready = !IsLoaded;

		ProcessSetupQueue();
		
		// Start states load only if setup really loaded the core: "base" is loaded additively
		// first, then initialState is loaded through LoadState.
		if (ready && IsLoaded) {
			if (states.HasState("base")) {
				states.LoadStateAdditive("base");
			}
			
			if (!string.IsNullOrEmpty(initialState)) {
				states.LoadState(initialState);
			}
		}
	}
	protected void Initialize() {
		// Set before the helpers are created because GetHelper throws on an uninitialized core.
		IsInitialized = true;
		
		// get helpers, add them to core
		actions = this.GetHelper<ActionHelper>();
		states = this.GetHelper<StateHelper>();
		events = this.GetHelper<EventHelper>();
		// Created now so that they are in helpers before Load; their references are not kept in
		// fields.
		this.GetHelper<ModuleHelper>();
		this.GetHelper<TargetHelper>();
		this.GetHelper<TriggerHelper>();
		this.GetHelper<FreezeHelper>();
		
		WightPickedUp = events.Publish<EventArgs>("WIGHT_PICKED_UP", WightPickedUp);
		WightDropped = events.Publish<EventArgs>("WIGHT_DROPPED", WightDropped);
		WightThrown = events.Publish<EventArgs>("WIGHT_THROWN", WightThrown);
		HurtSent = events.Publish<EventArgs>("HURT_SENT", HurtSent);
		
		// Two providers are registered: an InternalWightActionProvider and the core itself, whose
		// GetAction reads registeredactions.
		actions.RegisterActionProvider(new InternalWightActionProvider());
		actions.RegisterActionProvider(this);
	}
	
	protected void Load() {
		// Set before loading helpers, so a helper created during any Load call is loaded at once
		// by GetHelper.
		IsLoaded = true;
		
		foreach (WightHelper helper in helpers.Values) {
			if (!helper.IsLoaded) {
				helper.Load();
			}
		}
	}
	protected void OnDisable() {
		// Cleared first, so OnPickup and the other notifiers ignore calls made while disabling,
		// and the next OnEnable reloads the start states.
		IsLoaded = false;
		
		if (CoreDisabled != null) {
			CoreDisabled(this, null);
		}
		
		foreach (WightHelper helper in helpers.Values) {
			if (helper.IsLoaded) {
				helper.Unload();
			}
		}
	}
	protected void Update() {
		if (CoreUpdate != null) {
			CoreUpdate();
		}
	}
	protected void FixedUpdate() {
		// Handles any components enqueued since the last physics step.
		ProcessSetupQueue();
		
		// Keeps the wight in initialState: with initialState "active", a switch to any other state
		// is undone by reloading "active" on the next FixedUpdate. An empty initialState instead
		// takes the current state's name.
		if (states.CurrentState != null && states.CurrentState.stateName != initialState) {
			if (string.IsNullOrEmpty(initialState)) {
				initialState = states.CurrentState.stateName;
			}
			else {
				states.LoadState(initialState);
			}
		}
		
		if (CoreFixedUpdate != null) {
			CoreFixedUpdate();
		}
	}
	
	/// <summary>
	/// Cache of [Helper] fields for each concrete type, shared by all cores and built on the first
	/// Inject of that type.
	/// </summary>
	protected static Dictionary<Type, FieldInfo[]> injectInto = new Dictionary<Type, FieldInfo[]>();
	
	public void Inject(object target) {
		Type targetType = target.GetType();
		
		FieldInfo[] fields = null;
		if (injectInto.ContainsKey(targetType)) {
			fields = injectInto[targetType];
		}
		else {
			BindingFlags binding = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
			// GetFields on a type does not return private fields declared in its base classes, so
			// only public, protected or own private fields are injected.
			fields = targetType.GetFields(binding);
			
			List<FieldInfo> temp = new List<FieldInfo>();
			foreach (FieldInfo field in fields) {
				// Fields marked [Helper] whose type is not a WightHelper are skipped without
				// error.
				object[] atts = field.GetCustomAttributes(typeof(HelperAttribute), true);
				if (atts.Length > 0) {
					if (!typeof(WightHelper).IsAssignableFrom(field.FieldType)) {
						continue;
					}
					
					temp.Add(field);
				}
			}
			
			fields = temp.ToArray();
			injectInto[targetType] = fields;
		}
		
		foreach (FieldInfo field in fields) {
			// Each field receives the core's single helper of that exact field type, created on
			// first use.
			field.SetValue(target, GetHelper(field.FieldType));
		}
	}
	
	/// <summary>
	/// Ignored unless loaded; fires WIGHT_PICKED_UP with the picker, then asks ActionHelper to
	/// finish all actions.
	/// </summary>
	public void OnPickup(GameObject picker) {
		if (!IsLoaded) {
			return;
		}

		WightPickedUp.Fire(picker);
		
		actions.FinishAllActions();
	}
	public void OnDrop(GameObject dropper) {
		if (!IsLoaded) {
			return;
		}

		WightDropped.Fire(dropper);
	}
	public void OnThrow(GameObject thrower) {
		if (!IsLoaded) {
			return;
		}

		WightThrown.Fire(thrower);
	}
	
	public void OnHurtSent(GameObject other) {
		if (!IsLoaded) {
			return;
		}

		HurtSent.Fire(other);
	}
	
	/// <summary>
	/// Looked up on first use and cached; if the object has no Identity, this returns null and
	/// looks again next time.
	/// </summary>
	public Identity Identity {
		get {
			if (_identity == null) {
				_identity = GetComponent<Identity>();
			}
			
			return _identity;
		}
	}
	
	/// <summary>
	/// Passes through to HitpointsHelper, so the first access creates it and needs an initialized
	/// core.
	/// </summary>
	public int Hitpoints {
		get {
			return GetHelper<HitpointsHelper>().Hitpoints;
		}
		
		set {
			GetHelper<HitpointsHelper>().SetHitpoints(value);
		}
	}
	
	private Identity _identity;
	
	public bool HasConfig(Type configType) {
		return configs.ContainsKey(configType);
	}
	
	public void RegisterConfig(IWightConfig config) {
		// Keyed by the config's runtime type, so a subclass config is not found by asking for its
		// base type.
		if (configs.ContainsKey(config.GetType())) {
			return;
		}

		configs[config.GetType()] = config;
	}
	
	public void RemoveConfig(IWightConfig config) {
		// Removes whatever config is stored under the same type, even if it is a different
		// instance.
		configs.Remove(config.GetType());
	}
	
	public IWightConfig GetConfig(Type configType) {
		if (!configs.ContainsKey(configType)) {
			return null;
		}
		
		return configs[configType];
	}
	
	public TConfig GetConfig<TConfig>() where TConfig : IWightConfig {
		// When no config is present, the null result is cast, which gives null for class configs.
		return (TConfig)GetConfig(typeof(TConfig));
	}
	
	/// <summary>
	/// Returns the cached helper for a type or creates one: Bootstrap with this core, inject its
	/// [Helper] fields, Initialize it, and Load it only if the core is already loaded. Helpers
	/// created before the core loads are loaded later by Load.
	/// </summary>
	public THelper GetHelper<THelper>() where THelper : WightHelper, new() {
		if (!IsInitialized) {
			throw new Exception("Core not initialized.");
		}
		
		if (helpers.ContainsKey(typeof(THelper))) {
			return (THelper)helpers[typeof(THelper)];
		}
		
		THelper helper = new THelper();
		helper.Bootstrap(this);
		Inject(helper);
		helper.Initialize();
		
		if (IsLoaded) {
			helper.Load();
		}
		
		helpers[typeof(THelper)] = helper;
		
		return helper;
	}
	
	/// <summary>
	/// Non-generic form used by Inject; the type must be a WightHelper with a public parameterless
	/// constructor so that Activator.CreateInstance and the cast succeed.
	/// </summary>
	public WightHelper GetHelper(Type type) {
		if (!IsInitialized) {
			throw new Exception("Core not initialized.");
		}
		
		if (helpers.ContainsKey(type)) {
			return helpers[type];
		}
		
		WightHelper helper = (WightHelper)Activator.CreateInstance(type);
		helper.Bootstrap(this);
		Inject(helper);
		helper.Initialize();
		
		if (IsLoaded) {
			helper.Load();
		}
		
		helpers[type] = helper;
		
		return helper;
	}
	
	public void RegisterAction(IWightAction action) {
		// A second action with the same Type is ignored rather than replacing the first.
		if (!registeredactions.ContainsKey(action.Type)) {
			registeredactions[action.Type] = action;
		}
	}
	
	public void RemoveAction(IWightAction action) {
		// Removal matches the instance, not the name; the loop breaks right after Remove, so
		// enumeration does not continue over the changed dictionary, and ActionHelper is then
		// asked to finish the action.
		foreach (KeyValuePair<string, IWightAction> pair in registeredactions) {
			if (pair.Value == action) {
				registeredactions.Remove(pair.Key);
				actions.FinishAction(action);
				break;
			}
		}
	}
	
	public IWightAction GetAction(string type, WightCore core) {
		// The name is normalized through WightAction.ActionType before lookup; the core argument
		// is not used here.
		type = WightAction.ActionType(type);
		if (registeredactions.ContainsKey(type)) {
			return registeredactions[type];
		}
		
		return null;
	}
	
	/// <summary>
	/// These overloads forward to ActionHelper, which is null before Initialize.
	/// </summary>
	public WightActionContext ExecuteAction(string type) {
		return actions.ExecuteAction(type);
	}
	
	public WightActionContext ExecuteAction(string type, params object[] parameters) {
		return actions.ExecuteAction(type, parameters);
	}
	
	public WightActionContext ExecuteAction(string type, IWightComponent callingComponent, params object[] parameters) {
		return actions.ExecuteAction(type, callingComponent, parameters);
	}
	
	public WightActionContext ExecuteAction(string type, WightActionContext callingContext, params object[] parameters) {
		return actions.ExecuteAction(type, callingContext, parameters);
	}
	
	public IEnumerator ExecuteActionAndWait(string type, params object[] parameters) {
		return actions.ExecuteActionAndWait(type, parameters);
	}

	/// <summary>
	/// Calls PrepareState for "base" and initialState, then runs setup without loading, so queued
	/// components are initialized ahead of OnEnable; states must already exist, which requires an
	/// initialized core.
	/// </summary>
	public void PreloadState() {
		states.PrepareState("base");
		states.PrepareState(initialState);
		ProcessSetupQueue(initializeOnly: true);
	}
	
	public void LoadState(string stateName) {
		states.LoadState(stateName);
	}
}
