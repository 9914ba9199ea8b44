/*
 * Starts inStateAction when the current state's name matches state ignoring case, otherwise
 * notInStateAction, including when there is no current state, then completes.
 */
using UnityEngine;

public class StateDecision : WightDecision
{
	public string state;
	[WightAction] public string inStateAction;
	[WightAction] public string notInStateAction;
	
	[Helper] protected StateHelper states;
	
	public StateDecision()
	{
	}
	
	public override void Execute(WightActionContext context)
	{
		base.Execute (context);
		
		if (states.CurrentState != null && states.CurrentState.stateName.EqualsIgnoreCase(state))
		{
			Core.ExecuteAction(inStateAction, context, context.Parameters);
			
		} else {
			Core.ExecuteAction(notInStateAction, context, context.Parameters);
		}
		
		Complete (context);
	}
}
