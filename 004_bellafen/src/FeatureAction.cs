/*
 * Turns feature commands into pushes and pops on the feature helper. A short form such as
 * "enable:X" and a long form such as "feature:disable:X" both resolve to a FeatureCommand plus a
 * feature name. Enable pushes a true state for the feature, Disable pushes a false state, and
 * Reset pops one.
 */
#pragma warning disable 0168

using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Action triggered by messsages that reference game feature behavior sets,
/// that are often combinations of state value collections organized by feature.
/// </summary>
public class FeatureAction : WightHeadlessAction {
	[Helper]
	protected FeatureHelper features;

	public enum FeatureCommand {
		Enable,
		Disable,
		Reset
	};

	public FeatureAction(WightCore core, WightModule module = null)
		: base(core, module) {
		this.Type = "Feature";
		this.contextType = typeof(FeatureActionContext);
	}

	public override WightActionContext CreateContext(string callingType, IWightComponent callingComponent,
		params object[] parameters) {
		string[] type = InternalWightActionProvider.ParseActionType(callingType);

		if(type.Length < 2 || type.Length > 3) {
			return null;
		}

		string command, feature;

		// In the long form the command is the middle part. In the short form the leading action
		// name is itself the command, so "feature:X" is rejected because "feature" is not a
		// command name.
		if (type.Length == 3) {
			command = type[1].ToLower();
			feature = type[2];
		}
		else {
			command = type[0].ToLower();
			feature = type[1];
		}

		if(!SystemExtensions.GetNames<FeatureCommand>(FeatureCommand.Enable)
			.Contains(command, StringComparer.OrdinalIgnoreCase)) {
			return null;
		}

		object cmd = Enum.Parse(typeof(FeatureCommand), command, true);

		parameters = new object[] {
			feature,
			cmd
		};

		return base.CreateContext(callingType, callingComponent, parameters);
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);

		FeatureActionContext ctx = context as FeatureActionContext;

		if(ctx.Command == FeatureCommand.Enable) {
			// The action's Type, "Feature", is passed as the first argument to both PushState and
			// PopState.
			features.PushState(Type, ctx.Feature, true);
		}
		else if (ctx.Command == FeatureCommand.Disable) {
			features.PushState(Type, ctx.Feature, false);
		}
		else {
			features.PopState(Type, ctx.Feature);
		}

		Complete(context);
	}

	new public class FeatureActionContext : WightActionContext {
		public FeatureActionContext(string feature, FeatureCommand command) {
			this.Feature = feature;
			this.Command = command;
		}

		public string Feature { get; protected set; }
		public FeatureCommand Command { get; protected set; }
	}
}
