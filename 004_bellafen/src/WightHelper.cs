/*
 * Base for helpers attached to a WightCore. Bootstrap stores the core, fetches the EventHelper for
 * every helper except EventHelper itself, and registers update hooks. Setting WantsUpdate or
 * WantsFixedUpdate adds or removes Update and FixedUpdate on the core's CoreUpdate and
 * CoreFixedUpdate events. Registered flags prevent double subscription. Initialize, Load and
 * Unload only set state flags for subclasses to extend.
 */
using UnityEngine;
using System.Reflection;

public class WightHelper : IWightComponent {
	
	protected EventHelper events;
	
	public WightCore Core { get; set; }
	public WightModule Module { get; set; }
	
	public bool IsInitialized { get; private set; }
	public bool IsLoaded { get; private set; }
	public bool IsReady { get { return true; } }
	
    private bool _wantsUpdate;
    /// <summary>
    /// Setting this before Bootstrap only stores the flag, because RegisterUpdate does nothing
    /// while Core is null; Bootstrap registers later.
    /// </summary>
    protected bool WantsUpdate {
        get {
            return _wantsUpdate;
        }
        set {
            _wantsUpdate = value;
            RegisterUpdate();
        }
    }

    private bool _updateRegistered;
	private bool _wantsFixedUpdate;
	
    protected bool WantsFixedUpdate {
		
        get {
            return _wantsFixedUpdate;
        }
        
		set {
            _wantsFixedUpdate = value;
            RegisterFixedUpdate();
        }
    }

    private bool _fixedUpdateRegistered;
	
    public virtual void Bootstrap(WightCore core) {
		Core = core;
		
		// EventHelper does not fetch itself, so its own events field stays null.
		if (this is EventHelper == false) {
			events = Core.GetHelper<EventHelper>();
		}
		
		RegisterUpdate();
        RegisterFixedUpdate();
	}

    public virtual void Initialize() {
		IsInitialized = true;
    }

    public virtual void Load() {
		IsLoaded = true;
    }
    public virtual void Unload() {
		IsLoaded = false;
    }

    private void RegisterUpdate() {
        if (Core != null) {
            // The registered flag makes repeated sets harmless: setting true twice adds Update to
            // CoreUpdate only once.
            if (!_updateRegistered && WantsUpdate) {
                Core.CoreUpdate += Update;
                _updateRegistered = true;
            } else if (_updateRegistered && !WantsUpdate) {
                Core.CoreUpdate -= Update;
                _updateRegistered = false;
            }
        }
    }

    protected virtual void Update() {
		
    }

    private void RegisterFixedUpdate() {
        if (Core != null) {
            if (!_fixedUpdateRegistered && WantsFixedUpdate) {
                Core.CoreFixedUpdate += FixedUpdate;
                _fixedUpdateRegistered = true;
				
            } else if (_fixedUpdateRegistered && !WantsFixedUpdate) {
                Core.CoreFixedUpdate -= FixedUpdate;
                _fixedUpdateRegistered = false;
            }
        }
    }

    protected virtual void FixedUpdate() {
		
    }
    
    public override string ToString() {
        // Falls back to "null" before Bootstrap has set Core, e.g. "EventHelper on null".
        return string.Format("{0} on {1}", GetType().Name, Core != null ? Core.name : "null");
    }
}
