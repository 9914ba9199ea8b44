using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A class that helps bind specific action types to their type objects.
/// This lets the core runtime code effectively "import" script pieces
/// the way java or C# build systems can.
/// </summary>
public class InternalWightActionProvider : IWightActionProvider {
	/// <summary>
	/// A dictionary of class types to the action text required to get resolved for them.
	/// </summary>
	public static Dictionary<string, Type> actionTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase) {
		{ "attach", typeof(JointAction) },
		{ "interrupt", typeof(PrintAction) },
		{ "breakweapon", typeof(RespondAction) },
		{ "chance", typeof(ChanceAction) },
		{ "block", typeof(WaitAction) },
		{ "detach", typeof(JointAction) },
		{ "dropslot", typeof(PickupDropAction) },
		{ "dropweapon", typeof(RespondAction) },
		{ "enable", typeof(FeatureAction) },
		{ "disable", typeof(FeatureAction) },
		{ "discover", typeof(TargetAction) },
		{ "feature", typeof(FeatureAction) },
		{ "flying", typeof(HeadlessGroundingDecision) },
		{ "grounded", typeof(HeadlessGroundingDecision) },
		{ "hardness", typeof(HardnessDecision) },
		{ "hitpoints", typeof(HitpointsAction) },
		{ "hurt", typeof(HeadlessHurtAction) },
		{ "ignore", typeof(IgnoreCollisionsAction) },
		{ "isattached", typeof(JointAction) },
		{ "lose", typeof(TargetAction) },
		{ "loseslot", typeof(PickupDropAction) },
		{ "pickupslot", typeof(PickupDropAction) },
		{ "play", typeof(PlaySoundAction) },
		{ "print", typeof(PrintAction) },
		{ "relation", typeof(RelationDecision) },
		{ "reset", typeof(FeatureAction) },
		{ "respond", typeof(RespondAction) },
		{ "reverse", typeof(ReverseAction) },
		{ "target", typeof(HeadlessSpatialDecision) },
		{ "trigger", typeof(EventAction) },
		{ "state", typeof(ChangeAction) },
		{ "velocity", typeof(VelocityDecision) },
		{ "wait", typeof(WaitAction) }
	};

	/// <summary>
	/// Splitting includes the key. For example, "state:lock:Open" gives {"state","lock","Open"}, so
	/// index 0 is always the command key.
	/// </summary>
	public static string[] ParseActionType(string type) {
		return type.Split(':');
	}

	protected Dictionary<Type, IWightAction> actions;

	public IWightAction GetAction(string type, WightCore core) {
		string actionType;
		int tipIndex = type.IndexOf(':');

		if(tipIndex < 0) {
			actionType = type;
		}
		else {
			actionType = type.Substring(0, tipIndex);
		}

		if(!actionTypes.ContainsKey(actionType)) {
			return null;
		}

		Type sysType = actionTypes[actionType];

		// One action instance is cached per type, not per key or core. Later calls reuse the
		// instance built with the first caller's core.
		if(actions == null) {
			actions = new Dictionary<Type, IWightAction>();
		}
		else if(actions.ContainsKey(sysType)) {
			return actions[sysType];
		}

		// Each action type must have a constructor taking (WightCore, WightModule).
		actions[sysType] = (IWightAction)Activator.CreateInstance(sysType, new object[] { core, null });

		return actions[sysType];
	}
}
