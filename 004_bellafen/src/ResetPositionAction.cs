/*
 * Moves the character back to where it stood when Initialize ran and completes immediately.
 */
using UnityEngine;

public class ResetPositionAction : WightAction
{
	protected Vector3 startPosition;
	
	public ResetPositionAction()
	{
		
	}

	public override void Initialize ()
	{
		base.Initialize ();
		startPosition = Core.transform.position;
	}
	
	public override void Execute (WightActionContext context)
	{
		base.Execute (context);
		Core.transform.position = startPosition;
		Complete(context);
	}
}
