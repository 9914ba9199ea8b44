using System;

/// <summary>
/// The context of a chain ("a b"): ActionHelper runs the parts in order and loads each part's
/// context here. A part that does not start (a decision that did not pass) or that aborts ends the
/// chain as aborted; a part's followUpActionParameters become the parameters of the parts after it.
/// The chain belongs to the module of its caller and stops when that module unloads.
/// </summary>
public class MetaWightActionContext : WightActionContext {

	public MetaWightActionContext(object[] parameters, IWightComponent caller) {
		Parameters = parameters;
		CallingComponent = caller;
		Module = caller != null ? caller.Module : null;
		((IWightActionContextInternal)this).ExecutionStarted();
	}

	/// <summary>
	/// The context of the part now running.
	/// </summary>
	public WightActionContext CurrentContext { get; protected set; }

	public void LoadNextContext(WightActionContext context) {
		if (CurrentContext != null) {
			CurrentContext.ActionFinished -= OnPartFinished;
		}

		CurrentContext = context;

		if (context == null) {
			((IWightActionContextInternal)this).ExecutionStopped(false);
			return;
		}

		// A part may already have ended when it ran without channels.
		if (context.HasFinished) {
			OnPartFinished(context, new WightActionContextEventArgs(context.State == WightActionState.Completed));
		}
		else {
			context.ActionFinished += OnPartFinished;
		}
	}

	protected void OnPartFinished(object sender, WightActionContextEventArgs args) {
		WightActionContext context = (WightActionContext)sender;
		context.ActionFinished -= OnPartFinished;

		if (context.followUpActionParameters != null) {
			Parameters = context.followUpActionParameters;
		}

		if (!args.Success) {
			((IWightActionContextInternal)this).ExecutionStopped(false);
		}
	}

	public void Complete() {
		((IWightActionContextInternal)this).ExecutionStopped(true);
	}
}
