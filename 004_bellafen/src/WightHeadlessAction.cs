/// <summary>
/// An action that is no component: InternalWightActionProvider makes one per type for a core when
/// it is first called (e.g. "wait:1", "state:Name"). Its [Helper] fields are filled by the core;
/// it uses no channels unless its context is given some, so it runs at once.
/// </summary>
public class WightHeadlessAction : IWightAction {

	protected System.Type contextType = typeof(WightActionContext);

	public WightHeadlessAction(WightCore core, WightModule module = null) {
		Core = core;
		Module = module;
		core.Inject(this);
		Initialize();
		Load();
	}

	public WightCore Core { get; set; }
	public WightModule Module { get; set; }
	public bool IsReady { get { return true; } }

	public bool IsInitialized { get; protected set; }
	public bool IsLoaded { get; protected set; }

	public string Type { get; protected set; }

	public virtual WightChannelType Channels {
		get { return WightChannelType.None; }
	}

	public virtual int Priority {
		get { return 0; }
	}

	public virtual void Initialize() {
		IsInitialized = true;
	}

	public virtual void Load() {
		IsLoaded = true;
	}

	public virtual WightActionContext CreateContext(string type, IWightComponent callingComponent, params object[] parameters) {
		return WightAction.CreateContext(this, contextType, type, callingComponent, parameters);
	}

	public virtual bool CanExecute(WightActionContext context) {
		return true;
	}

	/// <summary>
	/// Overrides call this first: it marks the context as executing.
	/// </summary>
	public virtual void Execute(WightActionContext context) {
		((IWightActionContextInternal)context).ExecutionStarted();
	}

	public virtual void Finish(WightActionContext context) {
		Abort(context);
	}

	protected void Complete(WightActionContext context) {
		if (!context.HasFinished) {
			((IWightActionContextInternal)context).ExecutionStopped(true);
		}
	}

	protected void Abort(WightActionContext context) {
		if (!context.HasFinished) {
			((IWightActionContextInternal)context).ExecutionStopped(false);
		}
	}

	public override string ToString() {
		return string.Format("{0} on {1}", GetType().Name, Core != null ? Core.name : "null");
	}
}
