/*
 * Adds or removes a target through the TargetHelper field marked with HelperAttribute.
 * CreateContext builds the parameters from the type and the first caller parameter: the target, a
 * discover flag and, for discovery, a target kind. CanExecute lets the action run only when the
 * context has a target. Execute completes the action before calling Discover with a
 * DiscoveryConfig, or Lose.
 */
using UnityEngine;
using System;

public class TargetAction : WightHeadlessAction {

	[HelperAttribute]
	protected TargetHelper targets;

	public class TargetActionContext : TargetWightActionContext {
		
		/// <summary>
		/// The two-argument form is used for losing a target, so DiscoverType keeps its default
		/// value there.
		/// </summary>
		public TargetActionContext(GameObject target, bool discover) {
			ContextTarget = target;
			Discover = discover;
		}
		
		public TargetActionContext(GameObject target, bool discover, TargetHelper.TargetType discoverType) {
			ContextTarget = target;
			Discover = discover;
			DiscoverType = discoverType;
		}

		public bool Discover { get; protected set; }
		
		public TargetHelper.TargetType DiscoverType { get; protected set; }
	}

	public TargetAction(WightCore core, WightModule module = null) : base(core, module) {
		Type = "Target";
		contextType = typeof(TargetActionContext);
	}

	public override WightActionContext CreateContext(string type, IWightComponent callingComponent, params object[] parameters) {
		// extract type from type
		string[] cs = InternalWightActionProvider.ParseActionType(type);
		
		// One or two parts pass; a bare "discover" leaves the kind Undefined.
		if (cs.Length > 2) {
			return null;
		}
		
		// Any first part other than "discover" builds a lose context with the discover flag false.
		if (cs[0].ToLower() == "discover") {
			// assigned with Wight-specific enum
			TargetHelper.TargetType discType = TargetHelper.TargetType.Undefined;
			
			// Matching ignores case, so "discover:LookAt" and "discover:lookat" both give LookAt;
			// an unknown second part stays Undefined.
			if (cs.Length > 1 && cs[1].ToLower() == "lookat") {
				discType = TargetHelper.TargetType.LookAt;
			} else if (cs.Length > 1 && cs[1].ToLower() == "walkto") {
				discType = TargetHelper.TargetType.WalkTo;
			}
		
			// parameters[0] is read as the target in both branches, so callers must pass at least
			// one parameter.
			parameters = new object[] { parameters[0], true, discType };
		} else {
			parameters = new object[] { parameters[0], false };
		}
		
		return base.CreateContext(type, callingComponent, parameters);
	}
	
	public override bool CanExecute(WightActionContext context) {
		// only execute the action if there is a valid target
		TargetActionContext targetContext = context as TargetActionContext;
		return targetContext.HasTarget;
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);    	  
		// Completion happens before the helper call, so Discover or Lose runs after this action is
		// already finished.
		Complete(context);

		// invoke helper
		TargetActionContext targetContext = context as TargetActionContext;     	
		
		if (targetContext.Discover) {
			DiscoveryConfig discConfig = new DiscoveryConfig();
			if (targetContext.DiscoverType==TargetHelper.TargetType.WalkTo) {
				discConfig.useForWalkTo = true;
			} else if (targetContext.DiscoverType==TargetHelper.TargetType.LookAt) {
				discConfig.useForLookAt = true;
			} else {
				// Undefined, from a bare "discover" or an unknown kind, enables both walk-to and
				// look-at use.
				discConfig.useForWalkTo = true;
				discConfig.useForLookAt = true;
			}     	
			targets.Discover(targetContext.Target, discConfig, false);
		} else {
			targets.Lose(targetContext.Target, null);
		}
	}
}
