/*
 * Runs attachedAction when Core carries a Joint that counts as attached, and detachedAction
 * otherwise, then completes. When attachedRelation is empty, any Joint counts as attached.
 * Otherwise the joint's connectedBody must exist and satisfy the relation.
 */
using UnityEngine;

public class AttachedDecision : WightDecision
{
	public string attachedRelation;

	[WightActionAttribute]
	public string attachedAction;

	[WightActionAttribute]
	public string detachedAction;

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		Joint component = Core.GetComponent<Joint>();
		// A Joint with no connectedBody counts as attached only when no relation is required.
		if (component != null && (string.IsNullOrEmpty(attachedRelation) || (component.connectedBody != null && Relations.Is(component.connectedBody.gameObject, attachedRelation))))
		{
			Core.ExecuteAction(attachedAction, context, context.Parameters);
		}
		else
		{
			Core.ExecuteAction(detachedAction, context, context.Parameters);
		}
		Complete(context);
	}
}
