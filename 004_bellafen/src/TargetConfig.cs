/*
 * Pushes the walk-to and look-at target selection modes to TargetHelper whenever the inspector
 * values change while the component is loaded.
 */
using UnityEngine;

public class TargetConfig : WightConfig
{
	public TargetDistance walkToSelect = TargetDistance.Nearest;

	public TargetDistance lookAtSelect = TargetDistance.Nearest;

	/// <summary>
	/// These start at the enum's default value. A selection equal to that default is not pushed on
	/// the first Update.
	/// </summary>
	protected TargetDistance lastWalkToSelect;

	protected TargetDistance lastLookAtSelect;

	[HelperAttribute]
	protected TargetHelper targets;

	protected void Update()
	{
		if (IsLoaded)
		{
			if (lastWalkToSelect != walkToSelect)
			{
				targets.WalkToSelection = walkToSelect;
				lastWalkToSelect = walkToSelect;
			}
			if (lastLookAtSelect != lookAtSelect)
			{
				targets.LookAtSelection = lookAtSelect;
				lastLookAtSelect = lookAtSelect;
			}
		}
	}
}
