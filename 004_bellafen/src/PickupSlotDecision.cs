/// <summary>
/// Runs hasPickupAction when the pickup slot is usable and, if pickupRelation is set, the pickup in
/// that slot satisfies the relation; otherwise it runs noPickupAction. The relation is checked only
/// when the slot is usable and a relation is named, and the context completes in both cases.
/// </summary>
public class PickupSlotDecision : WightDecision
{
	public PickupHelper.PickupSlot pickupSlot;

	public string pickupRelation;

	[WightActionAttribute]
	public string hasPickupAction;

	[WightActionAttribute]
	public string noPickupAction;

	[HelperAttribute]
	protected PickupHelper pickups;

	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		if (pickups.CanUsePickupInSlot(pickupSlot) && (string.IsNullOrEmpty(pickupRelation) || Relations.Is(pickups.GetPickup(pickupSlot), pickupRelation)))
		{
			Core.ExecuteAction(hasPickupAction, context, context.Parameters);
		}
		else
		{
			Core.ExecuteAction(noPickupAction, context, context.Parameters);
		}
		Complete(context);
	}

	protected override void Cleanup(WightActionContext context, bool successful)
	{
		base.Cleanup(context, successful);
	}
}
