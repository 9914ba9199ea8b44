/*
 * Plays a list of timed instructions in a coroutine. Each instruction waits, then repeats its
 * action every fixed step for a while, with a direction built in one of three spaces. The context
 * is completed only after the last instruction finishes, not when Execute returns.
 */
using System.Collections;
using UnityEngine;

public class SequenceDecision : WightDecision
{
	public enum Space
	{
		Global,
		Local,
		Argument
	}

	[System.Serializable]
	public class Instruction
	{
		[WightActionAttribute]
		public string action;

		public Vector3 direction;

		public Space directionSpace;

		public float waitBefore;

		/// <summary>
		/// The loop is a do-while, so the action runs at least once even when this is 0.
		/// </summary>
		public float repeatFor;
	}

	public bool executeOnLoad;

	public Instruction[] sequence;

	[HelperAttribute]
	private SpatialHelper spatial;

	public SequenceDecision()
	{
		contextType = typeof(EmptyTargetWightActionContext);
	}

	public override void Load()
	{
		base.Load();
		if (executeOnLoad)
		{
			// The sequence triggers its own action type, so it can start as soon as the component
			// loads.
			Core.ExecuteAction(type);
		}
	}

	public override bool CanExecute(WightActionContext context)
	{
		// An empty or null sequence cannot execute.
		return sequence != null && sequence.Length > 0;
	}

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		// Execute returns right after starting the coroutine. Complete is called at the end of
		// SequenceCoroutine.
		StartCoroutine(SequenceCoroutine(context));
	}

	public IEnumerator SequenceCoroutine(WightActionContext context)
	{
		EmptyTargetWightActionContext targetContext = context as EmptyTargetWightActionContext;
		Instruction[] array = sequence;
		foreach (Instruction inst in array)
		{
			if (inst.waitBefore > 0f)
			{
				yield return new WaitForSeconds(inst.waitBefore);
			}
			float startTime = Time.time;
			do
			{
				if (!string.IsNullOrEmpty(inst.action))
				{
					Vector3 vector = inst.direction;
					if (inst.directionSpace == Space.Local)
					{
						vector = spatial.HorizontalDirection(vector);
					}
					else if (inst.directionSpace == Space.Argument && targetContext.HasDirection)
					{
						vector.x *= Mathf.Sign(targetContext.Direction.x);
						vector.y *= Mathf.Sign(targetContext.Direction.y);
					}
					// The computed vector is passed as the only parameter, in place of
					// context.Parameters.
					Core.ExecuteAction(inst.action, context, vector);
				}
				yield return new WaitForFixedUpdate();
			}
			while (startTime + inst.repeatFor >= Time.time);
		}
		Complete(context);
	}
}
