/*
 * Keeps the inspector-facing hitpoint fields in step with HitpointsHelper in both directions. The
 * last* fields record the values most recently exchanged, so Update can tell an inspector edit
 * from a helper-side change.
 */
using UnityEngine;

public class HitpointsConfig : WightConfig
{
	public int maxHitpoints = 9;

	public int hitpoints;

	public HitpointsHelper.Division[] divisions;

	protected int lastHitpoints;

	protected int lastMaxHitpoints;

	protected HitpointsHelper.Division[] lastDivisions;

	[HelperAttribute]
	protected HitpointsHelper helper;

	/// <summary>
	/// Both the decrease and increase events use the same handler.
	/// </summary>
	protected override void UpdateConsumers(bool register)
	{
		base.UpdateConsumers(register);
		events.Consume<HitpointsEventArgs>("HITPOINTS_DECREASED", OnHitpointsChanged, register);
		events.Consume<HitpointsEventArgs>("HITPOINTS_INCREASED", OnHitpointsChanged, register);
	}

	/// <summary>
	/// Setting lastHitpoints too stops the next Update from pushing this value back to the helper.
	/// </summary>
	protected void OnHitpointsChanged(object sender, HitpointsEventArgs args)
	{
		hitpoints = args.NewHitpoints;
		lastHitpoints = hitpoints;
	}

	public override void Initialize()
	{
		base.Initialize();
		helper.MaxHitpoints = (lastMaxHitpoints = maxHitpoints);
		helper.Divisions = (lastDivisions = divisions);
		lastHitpoints = hitpoints;
		helper.SetHitpoints(hitpoints);
	}

	protected void Update()
	{
		if (IsLoaded)
		{
			// An inspector edit to maxHitpoints is pushed first. If the helper still differs
			// afterwards, its value wins and is copied back.
			if (maxHitpoints != lastMaxHitpoints)
			{
				helper.MaxHitpoints = (lastMaxHitpoints = maxHitpoints);
			}
			if (helper.MaxHitpoints != maxHitpoints)
			{
				maxHitpoints = (lastMaxHitpoints = helper.MaxHitpoints);
			}
			// The divisions array is compared by reference, so replacing the array is detected but
			// editing its elements in place is not.
			if (divisions != lastDivisions)
			{
				helper.Divisions = (lastDivisions = divisions);
			}
			if (hitpoints != lastHitpoints)
			{
				lastHitpoints = hitpoints;
				helper.SetHitpoints(hitpoints);
			}
		}
	}
}
