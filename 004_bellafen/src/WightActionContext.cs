using UnityEngine;
using System;

/// <summary>
/// One execution of an action: what was called ("name:arg"), with which parameters and by whom,
/// on which channels and priority, and how far it has come. An action moves it from Loading
/// through Executing (and Finishing) to Completed or Aborted; the end fires ActionFinished once.
/// </summary>
public class WightActionContext : IWightActionContextInternal {

	public class WightActionContextEventArgs : EventArgs {
		public WightActionContextEventArgs(bool success) {
			Success = success;
		}

		public bool Success { get; protected set; }
	}

	public event EventHandler<WightActionContextEventArgs> ActionFinished;

	public AnimationHelper.AnimationData animationData;
	public AnimationHelper.AnimationData animationData2;
	public SoundDef soundData;
	/// <summary>
	/// Set by an action for the part that follows it in a chain ("find pickup"), which is then
	/// called with these parameters instead of the chain's own.
	/// </summary>
	public object[] followUpActionParameters;

	public WightActionContext() {
		State = WightActionState.Loading;
	}

	public string Type { get; set; }
	public object[] Parameters { get; set; }
	public IWightComponent CallingComponent { get; set; }
	public IWightAction Action { get; set; }
	public WightModule Module { get; set; }
	public WightChannelType Channels { get; set; }
	public int Priority { get; set; }

	/// <summary>
	/// The context that reported this one through ActionHasCalled, e.g. the chain it is part of.
	/// </summary>
	public WightActionContext CallingContext { get; protected set; }

	public WightActionState State { get; protected set; }

	public bool IsExecuting {
		get { return State == WightActionState.Executing; }
	}

	public bool HasFinished {
		get { return State == WightActionState.Completed || State == WightActionState.Aborted; }
	}

	/// <summary>
	/// Tells this context that its action has started another one.
	/// </summary>
	public virtual void ActionHasCalled(WightActionContext context) {
		if (context != null && context != this) {
			context.CallingContext = this;
		}
	}

	void IWightActionContextInternal.ExecutionStarted() {
		if (State == WightActionState.Loading) {
			State = WightActionState.Executing;
		}
	}

	void IWightActionContextInternal.FinishingStarted() {
		if (State == WightActionState.Executing) {
			State = WightActionState.Finishing;
		}
	}

	void IWightActionContextInternal.ExecutionStopped(bool successful) {
		ExecutionStopped(successful);
	}

	protected virtual void ExecutionStopped(bool successful) {
		// A context ends once; later calls (e.g. Complete after Abort) change nothing.
		if (HasFinished) {
			return;
		}

		State = successful ? WightActionState.Completed : WightActionState.Aborted;

		if (ActionFinished != null) {
			ActionFinished(this, new WightActionContextEventArgs(successful));
		}
	}

	public override string ToString() {
		return string.Format("{0} ({1})", Type, State);
	}
}
