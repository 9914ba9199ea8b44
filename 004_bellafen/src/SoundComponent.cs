using UnityEngine;

/// <summary>
/// A sound that registers its sounds with the wight's SoundHelper while it is enabled.
/// </summary>
public class SoundComponent : Sound, IWightComponent
{
	/// <summary>
	/// If the component has registered its sounds with the SoundHelper.
	/// </summary>
	protected bool registeredWithCore = false;
	
	[Helper]
	protected SoundHelper sounds;

	#region IWightComponent implementation

	/// <summary>
	/// Gets or sets the core back-reference.
	/// </summary>
	public WightCore Core { get; set; }
	
	/// <summary>
	/// Gets or sets the module back-reference.
	/// </summary>
	public WightModule Module { get; set; }
	
	/// <summary>
	/// Gets if the component is ready to be used.
	/// </summary>
	public bool IsReady {
		// Ready only when enabled and the whole parent chain is active.
		get { return this.enabled && this.gameObject.activeInHierarchy; }
	}
	
	/// <summary>
	/// Gets if initialize has been called.
	/// </summary>
	public bool IsInitialized { get; protected set; }
	
	/// <summary>
	/// Gets if the component is loaded.
	/// </summary>
	public bool IsLoaded { get; protected set; }
	
	/// <summary>
	/// Marks the component as initialized and registers its sounds.
	/// </summary>
	public void Initialize()
	{
		IsInitialized = true;
        Register();
	}
	
	/// <summary>
	/// Sets the component to loaded
	/// </summary>
	public void Load()
	{
		IsLoaded = true;
	}
	
	/// <summary>
	/// Unloads the component.
	/// </summary>
	protected void Unload()
	{
		IsLoaded = false;
	}
	
	#endregion

	protected override void OnEnable()
	{
		if (!IsInitialized) {
			// Before setup the component disables itself when no parent can take it for setup.
			if (!WightComponent.EnqueueForSetupInParent(transform, this))
				enabled = false;
		} else {
			if (Module != null) {
				Module.EnqueueForSetup(this);
			} else {
            	Core.EnqueueForSetup(this);
        	}
            // Re-registers on each enable after setup, since OnDisable unregisters.
            Register();
		}
	}
	
	protected void OnDisable()
	{
		if (IsLoaded)
			Unload();
		
		Unregister();
	}

    protected void Register()
    {
        // The flag makes register and unregister idempotent, so repeated enable or disable calls
        // do not double-register with the SoundHelper.
        if (!registeredWithCore) {
            registeredWithCore = true;
            sounds.Register(SoundNames, sound);
        }
    }

    protected void Unregister()
    {
        if (registeredWithCore) {
            registeredWithCore = false;
            sounds.Unregister(SoundNames);
        }
    }
}
