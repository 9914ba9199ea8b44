#pragma warning disable 0168

using System;
using UnityEngine;

/// <summary>
/// Action to interact with a helper that holds at most two objects with modifiers.
/// This will first try to follow up the desired action with the slot location, then
/// if no action comes up, try the default slot.
/// </summary>
public class PickupDropAction : WightHeadlessAction {
	public enum Task {
		Pickup,
		Drop,
		Lose
	}

	public PickupDropAction(WightCore core, WightModule module = null)
		: base(core, module) {
		Type = "PickupDrop";
		contextType = typeof(PickupDropActionContext);
	}

	public override WightActionContext CreateContext(string callingType, IWightComponent callingComponent, params object[] parameters) {
		string[] action = InternalWightActionProvider.ParseActionType(callingType);

		if(action.Length != 2) {
			return null;
		}

		Task task = Task.Pickup;

		// The key prefix picks the task: "drop" or "lose" keys get their own task, and everything
		// else means Pickup. The slot name must parse as a PickupSlot.
		if(action[0].StartsWith("drop", StringComparison.OrdinalIgnoreCase)) {
			task = Task.Drop;
		}
		else if (action[0].StartsWith("lose", StringComparison.OrdinalIgnoreCase)) {
			task = Task.Lose;
		}

		PickupHelper.PickupSlot slot = PickupHelper.PickupSlot.Center;

		try {
			slot = (PickupHelper.PickupSlot)Enum.Parse(typeof(PickupHelper.PickupSlot), action[1], true);
		}
		catch {
			return null;
		}

		parameters = new object[]{ task, slot };

		return base.CreateContext(callingType, callingComponent, parameters);
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);

		PickupDropActionContext ctx = (PickupDropActionContext)context;

		// Find the best action to call.
		object[] callParams;

		// Lose reuses the Drop action with an extra true argument.
		if(ctx.ActionTask == Task.Lose) {
			callParams = new object[]{ ctx.Slot, true };
		}
		else {
			callParams = new object[]{ ctx.Slot };
		}

		string action = null;

		// A slot-specific action such as "DropCenter" is preferred, then the plain "Pickup" or
		// "Drop". If neither exists, the action aborts.
		string basicOp = (ctx.ActionTask == Task.Pickup) ? "Pickup" : "Drop";
		string chosenOp = basicOp + ctx.Slot.ToString();

		ActionHelper actions = Core.GetHelper<ActionHelper>();

		if(actions.FindAction(chosenOp) != null) {
			action = chosenOp;
		}
		else if(actions.FindAction(basicOp) != null) {
			action = basicOp;
		}

		if(action == null) {
			Abort(context);
			return;
		}

		Core.ExecuteAction(action, context, callParams);
		Complete(context);
	}

	new public class PickupDropActionContext : WightActionContext {
		public PickupDropActionContext(Task task, PickupHelper.PickupSlot slot) {
			this.ActionTask = task;
			this.Slot = slot;
		}

		public Task ActionTask { get; protected set; }

		public PickupHelper.PickupSlot Slot { get; protected set; }
	}
}
