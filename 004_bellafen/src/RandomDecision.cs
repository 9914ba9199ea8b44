/*
 * Picks one action at random, where each weighted action has its own weight and each entry in
 * actions counts as weight 1.
 */
using System;
using System.Linq;
using UnityEngine;

public class RandomDecision : WightDecision
{
	[Serializable]
	public class WeightedAction
	{
		[WightActionAttribute]
		public string action;

		public float weight = 1f;
	}

	public WeightedAction[] weightedActions;

	public string[] actions;

	/// <summary>
	/// When both lists are null or empty, no context is created and null is returned.
	/// </summary>
	public override WightActionContext CreateContext(string type, IWightComponent callingComponent, params object[] parameters)
	{
		if ((weightedActions == null || weightedActions.Length <= 0) && (actions == null || actions.Length <= 0))
		{
			return null;
		}
		return base.CreateContext(type, callingComponent, parameters);
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		float num = 0f;
		if (weightedActions != null && weightedActions.Length > 0)
		{
			// The total weight is the sum of the weights plus one per plain action. For example,
			// weights 2 and 1 plus one plain action give 4.
			num += weightedActions.Sum((WeightedAction w) => w.weight);
		}
		if (actions != null)
		{
			num += (float)actions.Length;
		}
		string action = null;
		if (num > 0f)
		{
			// In that example, 2.5 falls in the second weighted slot [2,3) and 3.2 falls in the
			// plain action's slot [3,4).
			float num2 = UnityEngine.Random.Range(0f, num);
			float num3 = 0f;
			bool found = false;
			if (weightedActions != null)
			{
				WeightedAction[] array = weightedActions;
				foreach (WeightedAction weightedAction in array)
				{
					if (num2 >= num3 && num2 < num3 + weightedAction.weight)
					{
						action = weightedAction.action;
						found = true;
						break;
					}
					num3 += weightedAction.weight;
				}
			}
			// The search continues into the plain actions from where the weighted total left off.
			if (!found && actions != null)
			{
				for (int j = 0; j < actions.Length; j++)
				{
					if (num2 >= num3 && num2 < num3 + 1f)
					{
						action = actions[j];
						found = true;
						break;
					}
					num3 += 1f;
				}
			}
			// This covers a pick that no slot matched, such as one equal to the total. The last
			// weighted action is preferred over the last plain action.
			if (!found)
			{
				if (weightedActions != null && weightedActions.Length > 0)
				{
					action = weightedActions[weightedActions.Length - 1].action;
				}
				else
				{
					action = actions[actions.Length - 1];
				}
			}
		}
		// action stays null only when the total weight is not positive.
		if (action != null)
		{
			Core.ExecuteAction(action, context, context.Parameters);
		}
		Complete(context);
	}

	protected override void Cleanup(WightActionContext context, bool successful)
	{
		base.Cleanup(context, successful);
	}
}
