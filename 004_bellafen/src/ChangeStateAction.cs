/*
 * Switches the owner to a named state through the state helper, runs only when that state exists,
 * and completes immediately.
 */
using UnityEngine;

public class ChangeStateAction : WightAction
{
	public string targetState;
	
	[Helper] protected StateHelper states;
	
	public ChangeStateAction()
	{
	}
	
	public override bool CanExecute (WightActionContext context)
	{
		return states.HasState(targetState);
	}
	
	public override void Execute(WightActionContext context) {
		base.Execute(context);
		states.LoadState(targetState, false);
		Complete (context);
	}
}
