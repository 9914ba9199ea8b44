/*
 * Makes the core's game object ignore collisions with a target GameObject, then completes. The
 * target is ignored indefinitely for "ignore" or for a parsed duration for "ignore:2.5", through
 * IgnoreCollision.For.
 */
#pragma warning disable 0168

using System;
using UnityEngine;

/// <summary>
/// Action to make the wight enable for runtime interacting with the ignore collisions script.
/// </summary>
public class IgnoreCollisionsAction : WightHeadlessAction {
	public IgnoreCollisionsAction(WightCore core, WightModule module = null)
		: base(core, module) {
		Type = "IgnoreCollisions";
		contextType = typeof(TargetActionContext);
	}

	/// <summary>
	/// Target context whose duration defaults to infinity when none is given. The target is stored
	/// in ContextTarget and later read back through Target.
	/// </summary>
	new public class TargetActionContext : TargetWightActionContext {
		public TargetActionContext(GameObject target) {
			ContextTarget = target;
			this.Duration = Mathf.Infinity;
		}

		public TargetActionContext(GameObject target, float duration) {
			ContextTarget = target;
			this.Duration = duration;
		}

		public float Duration { get; protected set; }
	}

	public override WightActionContext CreateContext(string type, IWightComponent callingComponent,
		params object[] parameters) {
		if(parameters.Length == 0 || !(parameters[0] is GameObject)) {
			return null;
		}

		string[] action = InternalWightActionProvider.ParseActionType(type);

		// Only the bare name or one extra part is allowed, so "ignore:1:2" is rejected.
		if(action.Length != 1 && action.Length != 2) {
			return null;
		}

		float duration;

		if(action.Length == 1) {
			duration = Mathf.Infinity;
		}
		else if(action.Length == 2) {
			// The duration is parsed with invariant culture, so "2.5" means two and a half on
			// every locale, and thousands separators such as "1,000" are accepted.
			if(!Single.TryParse(action[1], System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out duration)) {
				return null;
			}
		}
		else {
			return null;
		}

		parameters = new object[] {
			parameters[0],
			duration
		};

		return base.CreateContext(type, callingComponent, parameters);
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		TargetActionContext targetContext = (TargetActionContext)context;
		IgnoreCollision.For(Core.gameObject, targetContext.Target, targetContext.Duration);
		Complete(context);
	}
}
