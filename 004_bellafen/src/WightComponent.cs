using System;
using System.Reflection;
using UnityEngine;

//
// Top-level component class that supports common concepts for Wight behaviors, such as:
//
// - Referencing a core object.
// - Initialization, and handling of complex dependency chains of loading of components,
//   so initialization can happen in an intuitive flow where components all enable as
//   the component chains "unlock" over a few frames.
//
public class WightComponent : MonoBehaviour, IWightComponent {
	#region Privates

	private bool registeredConsumers;

	#endregion

	#region Public Static Functions

	/// <summary>
	/// Helper function to queue a component up the chain of command.
	/// 
	/// Lets the calling component be enabled but not actually being set up
	/// until scripts higer up are set up.
	/// </summary>
	/// <param name="tf">
	/// Transform to this component.
	/// </param>
	/// <param name="comp">
	/// The component to enqueue.
	/// </param>
	public static bool EnqueueForSetupInParent(Transform tf, IWightComponent comp) {

		// Walks up from this transform and hands the component to the first WightModule or
		// WightCore found. A module on the same object wins over a core there. Returns false if
		// neither exists anywhere up the parent chain.
		bool enqueued = false;
		Transform currTransform = tf;

		do {
			WightModule module = currTransform.GetComponent<WightModule>();
			if ( module != null ) {
				module.EnqueueForSetup(comp);
				enqueued = true;
				break;
			}

			WightCore core = currTransform.GetComponent<WightCore>();
			if(core != null ) {
				core.EnqueueForSetup(comp);
				enqueued = true;
				break;
			}

			currTransform = currTransform.parent;
		} while(currTransform != null );

		return enqueued;
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// Gets a value indicating whether this <see cref="WightComponent"/> is initialized.
	/// 
	/// Initialized components are ones that the core or module manager has dequeued, and
	/// are done waiting for dependencies on loading of other script pieces.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is initialized; otherwise, <c>false</c>.
	/// </value>
	public bool IsInitialized {
		get;
		private set;
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="WightComponent"/> is loaded.
	/// 
	/// This is used by the core and module manager to keep track if some pieces are
	/// "ready for play" state, unlike initialized which doesn't require anything beyond
	/// early object creation.
	/// 
	/// Loaded components are ready for main runtime functionality.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is loaded; otherwise, <c>false</c>.
	/// </value>
	public bool IsLoaded {
		get;
		private set;
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="WightComponent"/> is prepared,
	/// meaning it is one step away from being initialized.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is prepared; otherwise, <c>false</c>.
	/// </value>
	public bool IsPrepared {
		get;
		private set;
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="WightComponent"/> is ready for runtime.
	/// 
	/// This does NOT mean it is initialized or loaded as that is handled by the module
	/// manager and core. Rather this checks on whether the Unity enabled flag is added,
	/// and the component is indeed considered present in the object.
	/// </summary>
	/// <value>
	/// <c>true</c> if this instance is ready; otherwise, <c>false</c>.
	/// </value>
	public bool IsReady {
		get {
			return this.enabled && this.gameObject.activeInHierarchy;
		}
	}

	/// <summary>
	/// Stores a reference to the game's core, if any found in the hierarchy, or manually
	/// set via a script.
	/// </summary>
	/// <value>The core.</value>
	public virtual WightCore Core {
		get {
			return _core;
		}
		// The setter moves the enable and disable subscriptions from the old core to the new one.
		// Assigning the same value does nothing, so handlers are never added twice.
		set {
			if(this._core == value)
				return;
			if(this._core != null) {
				this._core.CoreEnabled -= OnCoreOrModuleEnable;
				this._core.CoreDisabled -= OnCoreOrModuleDisable;
			}
			this._core = value;
			if(this._core != null) {
				this._core.CoreEnabled += OnCoreOrModuleEnable;
				this._core.CoreDisabled += OnCoreOrModuleDisable;
			}
		}
	}
	protected WightCore _core;

	/// <summary>
	/// Gets a value indicating whether the <see cref="WightComponent"/>'s
	/// referenced core object is non-empty and enabled.
	/// </summary>
	/// <value>
	/// <c>true</c> if core is valid; otherwise, <c>false</c>.
	/// </value>
	public bool CoreIsValid {
		get {
			return Core != null && Core.enabled &&
				Core.gameObject.activeInHierarchy;
		}
	}

	/// <summary>
	/// Stores a reference to the game's nearest module, if any found in the hierarchy, or manually
	/// set via a script.
	/// </summary>
	/// <value>
	/// The module.
	/// </value>
	public WightModule Module {
		get {
			return this._module;
		}
		// This works like the Core setter: subscriptions follow the assigned module, and setting
		// it to null detaches them.
		set {
			if(this._module == value)
				return;
			if(this._module != null) {
				this._module.ModuleEnabled -= OnCoreOrModuleEnable;
				this._module.ModuleDisabled -= OnCoreOrModuleDisable;
			}
			this._module = value;
			if(this._module != null) {
				this._module.ModuleEnabled += OnCoreOrModuleEnable;
				this._module.ModuleDisabled += OnCoreOrModuleDisable;
			}
		}
	}
	private WightModule _module;

	/// <summary>
	/// Gets a value indicating whether the <see cref="WightComponent"/>'s
	/// referenced module object is non-empty and enabled.
	/// </summary>
	/// <value>
	/// <c>true</c> if module is valid; otherwise, <c>false</c>.
	/// </value>
	public bool ModuleIsValid {
		get {
			return Module != null && (Module.enabled) &&
				Module.gameObject.activeInHierarchy;
		}
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Event handlers that are also helpers giving easy entrypoints for the object when it's
	/// being initialized.
	/// </summary>
	[Helper]
	protected EventHelper events;

	#endregion

	#region Unity Function Interface

	/// <summary>
	/// Unity's Start function, does nothing but helps protect from early alignment to core
	/// not having been hooked into properly.
	/// 
	/// This does not garauntee the child class won't be in initialized, but saves the child
	/// from having to make sure everything in the Start is protected with a IsInitialized
	/// check.
	/// </summary>
	protected virtual void Start() {
	}

	/// <summary>
	/// Unity's Awake function that does nothing, keeping child classes from acciendtally
	/// not calling base.Awake().
	/// </summary>
	protected virtual void Awake() {}

	#region Initialization

	/// <summary>
	/// Function that puts the component into an intializing state, typically to allow
	/// the core or module to manage loading queues and calls for sub-assets.
	/// </summary>
	public virtual void Prepare() {
		if(IsInitialized) {
			return;
		}

		// A component without a core is never marked prepared, so it stays out of the prepared
		// state until a core is assigned.
		if(Core == null) {
			return;
		}

		IsPrepared = true;
	}

	/// <summary>
	/// This Initialize command marks the object as being in a state for runtime.
	/// 
	/// In this state, the object is effectively scheduled for being loaded, but still
	/// waiting for load dependency to have been setup.
	/// </summary>
	public virtual void Initialize() {
		// Clearing IsPrepared here matters because Unregister only drops consumers when the
		// component is not prepared.
		IsInitialized = true;
		IsPrepared = false;
		OnComponentEnable();
	}

	/// <summary>
	/// Called after all components have been initialized.
	/// 
	/// Registers this component, with the core and module.
	/// </summary>
	protected virtual void OnComponentEnable() {
		Register();
	}

	/// <summary>
	/// Used to force the component to go into a loaded state, allowing it to be ready
	/// for runtime actions.
	/// </summary>
	public virtual void Load() {
		IsLoaded = true;
	}

	/// <summary>
	/// Used to pop components from the stack when being unloaded, which is good for
	/// run time calls like enabling and disabling features.
	/// </summary>
	public virtual void Unload() {
		IsLoaded = false;
	}

	/// <summary>
	/// Components that are not yet initialized are queued with the nearest module or core. If none
	/// is found, the component disables itself so it does not run unmanaged.
	/// </summary>
	protected virtual void OnEnable() {
		if(!IsInitialized) {
			// Not the core-recommended pathway, but alternative
			// in case components are enabled and added
			// by scripts before main setup but not as
			// part of main awake of core.
			if(!EnqueueForSetupInParent(transform, this)) {
				enabled = false;
			}
		}
		else {
			// Rerun post-setup requirements and registration.
			if(Module != null)
				Module.EnqueueForSetup(this);
			else
				Core.EnqueueForSetup(this);

			OnComponentEnable();
		}
	}

	protected virtual void OnDisable() {
		Unregister();
	}

	/// <summary>
	/// Unregister with the core here to make sure no matter
	/// how we're unsetup it happens, sometimes canceling
	/// the enable chain is unavoidable.
	/// </summary>
	protected virtual void OnDestroy() {
		// Setting these to null goes through the property setters, which unhook the enable and
		// disable handlers from the core and module.
		Core = null;
		Module = null;
	}

	#endregion

	#endregion

	#region Component Registration Functions

	#region Core Events

	private void OnCoreOrModuleEnable(object sender, EventArgs args) {
		// Unity's overloaded equality makes a destroyed component compare equal to null, so events
		// raised after destruction are ignored.
		if(this == null ||
			!enabled ||
			!gameObject.activeInHierarchy) {
			return;
		}

		Register();
	}

	private void OnCoreOrModuleDisable(object sender, EventArgs args) {
		if(this == null) {
			return;
		}

		this.Unregister();
	}

	#endregion

	/// <summary>
	/// Base function that registers with the core or module, based on the given script's
	/// keywords.
	/// 
	/// Each child class should override and then add itself into the core or module,
	/// and call base.Register() to allow other ones to also get connected.
	/// </summary>
	protected virtual void Register() {
		if(!enabled || !gameObject.activeInHierarchy) {
			return;
		}

		// The flag stops UpdateConsumers(true) from running twice when both the core and the
		// module raise their enable events.
		if(CoreIsValid && !registeredConsumers) {
			registeredConsumers = true;
			UpdateConsumers(true);
		}
	}

	protected virtual void UpdateConsumers(bool register) {
	}

	/// <summary>
	/// Unregisters with the module or core.
	/// </summary>
	protected virtual void Unregister() {
		// Unloading comes first, so a component that is no longer registered is never left in the
		// loaded state.
		if(IsLoaded) {
			Unload();
		}

		// Hide from core loader phase until we get back on.
		if( Core != null && registeredConsumers && !IsPrepared ) {
			registeredConsumers = false;
			UpdateConsumers(false);
		}
	}

	#endregion

	#region Small Utility Functions

	/// <summary>
	/// Overrride to represent the component as a string.
	/// 
	/// Makes errors find debuggin easier.
	/// </summary>
	public override string ToString() {
		return string.Format("{0} on {1}", this.GetType().Name, Core != null ? Core.name : "null");
	}

	#endregion
}
