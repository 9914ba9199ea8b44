/*
 * Switches the state helper to a named state, but only if the helper knows that state.
 * "state:Name" loads it unlocked and "state:lock:Name" loads it locked.
 */
#pragma warning disable 0168

using System;
using UnityEngine;

public class ChangeAction : WightHeadlessAction {
	[Helper]
	protected StateHelper states;

	public ChangeAction(WightCore core, WightModule module = null)
		: base(core, module) {
		this.Type = "Change";
		this.contextType = typeof(ChangeActionContext);
	}

	public override WightActionContext CreateContext(string type, IWightComponent callingComponent,
		params object[] parameters) {
		string[] stateType = InternalWightActionProvider.ParseActionType(type);

		// Strings are rejected if they have one part, more than three parts, or three parts whose
		// middle is not "lock".
		if(stateType.Length < 2) {
			return null;
		}

		// The replacement parameters follow the ChangeActionContext constructor's (state,
		// lockState) order, and the caller's own parameters are dropped.
		if(stateType.Length == 2) {
			parameters = new object[] {
				stateType[1],
				false
			};
		}
		else if(stateType.Length == 3
				&& stateType[1].EqualsIgnoreCase("lock")) {
			parameters = new object[] {
				stateType[2],
				true
			};
		}
		else {
			return null;
		}

		return base.CreateContext(type, callingComponent, parameters);
	}

	public override bool CanExecute(WightActionContext context) {
		ChangeActionContext ctx = context as ChangeActionContext;
		return states.HasState(ctx.TargetState);
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		// Complete is called before LoadState, so completion is signalled before the new state is
		// loaded.
		Complete(context);

		ChangeActionContext ctx = context as ChangeActionContext;
		states.LoadState(ctx.TargetState, ctx.LockState);
	}

	new public class ChangeActionContext : WightActionContext {
		public ChangeActionContext(string state, bool lockState) {
			this.TargetState = state;
			this.LockState = lockState;
		}

		public string TargetState { get; protected set; }
		public bool LockState { get; protected set; }
	}
}
