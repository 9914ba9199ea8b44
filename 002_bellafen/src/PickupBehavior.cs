
/// <summary>
/// What is held when a StrangeObject is picked up: the object itself or its pickupDummy.
/// </summary>
public enum PickupBehavior
{
	Original,
	Dummy
}
