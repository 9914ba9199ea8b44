/*
 * Keeps an on/off branch state. Calls whose type carries an argument switch that state, and plain
 * calls run branchAction or defaultAction according to it. A branch expires resetAfterDelay
 * seconds after it was armed.
 */
using System;
using UnityEngine;

/// <summary>
/// This class derives from WightAction rather than WightDecision.
/// </summary>
public class BranchDecision : WightAction
{
	[WightActionAttribute]
	public string defaultAction;

	[WightActionAttribute]
	public string branchAction;

	public bool resetAfterBranch;

	public bool branchActive;

	/// <summary>
	/// The default of infinity means an armed branch never expires on time.
	/// </summary>
	public float resetAfterDelay = float.PositiveInfinity;

	protected float activationTime;

	public override WightActionContext CreateContext(string type, IWightComponent callingComponent, params object[] parameters)
	{
		WightActionContext result = base.CreateContext(type, callingComponent, parameters);
		// Calls that carry an argument only switch state, so their context gets no channels.
		if (!string.IsNullOrEmpty(ActionArgument(type)))
		{
			result.Channels = WightChannelType.None;
		}
		return result;
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		string text = ActionArgument(context.Type);
		if (!string.IsNullOrEmpty(text))
		{
			// The argument is matched ignoring case: "branch" arms and records the time, "default"
			// disarms, and anything else aborts the context without completing it.
			if (text.EqualsIgnoreCase("branch"))
			{
				branchActive = true;
				activationTime = Time.time;
			}
			else if (text.EqualsIgnoreCase("default"))
			{
				branchActive = false;
			}
			else
			{
				Abort(context);
				return;
			}
		}
		else if (branchActive && Time.time < activationTime + resetAfterDelay)
		{
			Core.ExecuteAction(branchAction, context, context.Parameters);
			if (resetAfterBranch)
			{
				branchActive = false;
			}
		}
		else
		{
			Core.ExecuteAction(defaultAction, context, context.Parameters);
		}
		Complete(context);
	}
}
