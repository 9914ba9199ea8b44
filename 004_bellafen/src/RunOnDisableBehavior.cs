/*
 * Runs the configured action once on unload, after the base unload.
 */
using UnityEngine;

public class RunOnDisableBehavior : WightBehavior {
	
	[WightAction]
	public string action;
	
	
	public override void Unload () {
		base.Unload ();
		
		Core.ExecuteAction(action, this);
	}
}
