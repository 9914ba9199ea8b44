/*
 * Runs the configured action once on load, after the base load.
 */
using UnityEngine;

public class RunOnEnableBehavior : WightBehavior {
	
	[WightAction]
	public string action;
	
	
	public override void Load() {
		base.Load();
		
		Core.ExecuteAction(action, this);
	}
}
