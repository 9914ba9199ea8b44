/*
 * Sets or shifts the hitpoints helper's value from a "hitpoints:N" string. A bare number sets
 * hitpoints to N, while a leading "+" or "-" raises or lowers them by N.
 */
#pragma warning disable 0168

using System;
using UnityEngine;

/// <summary>
/// Action that applies changes to a hitpoitns helper. The current mechanical action
/// is that the helper will fire if it ends up reaching below 0.
/// </summary>
public class HitpointsAction : WightHeadlessAction {
	[Helper]
	protected HitpointsHelper hitpoints;

	public HitpointsAction(WightCore core, WightModule module = null)
		: base(core, module) {
		this.Type = "Hitpoints";
		this.contextType = typeof(HitpointsActionActionContext);
	}

	new public class HitpointsActionActionContext : WightActionContext {
		public HitpointsActionActionContext(int points, int operation) {
			this.Hitpoints = points;
			this.Operation = operation;
		}

		public int Hitpoints { get; protected set; }
		public int Operation { get; protected set; }
	}

	public override WightActionContext CreateContext(string type, IWightComponent callingComponent,
		params object[] parameters) {
		string[] hp = InternalWightActionProvider.ParseActionType(type);

		if(hp.Length != 2) {
			return null;
		}

		string amount = hp[1];
		int op = 0;

		// Only the first character is checked for a sign. For example, "hitpoints:-5" gives op -1
		// and amount "5", and Execute later calls ChangeHitpoints(-5).
		string c = amount.Substring(0, 1);

		if(c == "+" || c == "-") {
			amount = amount.Substring(1);
			if(c == "+") {
				op = 1;
			}
			else {
				op = -1;
			}
		}

		int hitpoints;

		if(!Int32.TryParse(amount, out hitpoints)) {
			return null;
		}

		// The values follow the context constructor's (points, operation) order, replacing
		// whatever the caller passed.
		parameters = new object[] {
			hitpoints,
			op
		};

		return base.CreateContext(type, callingComponent, parameters);
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		HitpointsActionActionContext ctx = context as HitpointsActionActionContext;

		// Operation is 0 for set, 1 for add and -1 for subtract, so only its sign is tested.
		if(ctx.Operation == 0) {
			hitpoints.SetHitpoints(ctx.Hitpoints);
		}
		else if(ctx.Operation > 0) {
			hitpoints.ChangeHitpoints(ctx.Hitpoints);
		}
		else {
			hitpoints.ChangeHitpoints(-ctx.Hitpoints);
		}
		Complete(context);
	}
}
