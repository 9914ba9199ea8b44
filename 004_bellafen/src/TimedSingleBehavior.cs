/*
 * Load schedules a random time between minDelay and maxDelay. The first fixed step after that time
 * runs the action, or, when requiresTargetInFront is set, runs it only if the walk target lies in
 * front. Each fixed step that finds the time passed schedules the next one, whether or not the
 * action ran.
 */
using UnityEngine;

public class TimedSingleBehavior : WightBehavior {
	
	[WightAction]
	public string action;
	public float minDelay = 5;
	public float maxDelay = 8;
	public bool requiresTargetInFront = true;
	private float nextExecutionTime;
	
	[Helper]
	protected TargetHelper target;
	
	
	protected void Randomize() {
		// Example: minDelay 5, maxDelay 8 and Random.value 0.5 give 6.5 seconds from now.
		nextExecutionTime = Time.time + minDelay + (maxDelay-minDelay)*Random.value;
    }
	
    protected bool IsFinished() {
        if (nextExecutionTime < Time.time) {
            return true;
        }
        return false;
    }
	
	public override void Load() {
		base.Load();
		Randomize();
	}
	
	protected void FixedUpdate() {
		if(!IsInitialized || !IsLoaded)
			return;
		
        if (IsFinished()) {
			if(!requiresTargetInFront) {
				Core.ExecuteAction(action, this);
			} else if(target.WalkTo != null) {
				// Yaw above 180 gives +90, below gives -90 and exactly 180 gives 0.
				float orientation = System.Math.Sign(Core.transform.rotation.eulerAngles.y - 180) * 90;
				// Angle in degrees of the offset from the target to the wight, measured from the y
				// axis.
				float diffAngle = Mathf.Rad2Deg * Mathf.Atan2(Core.transform.position.x - target.WalkTo.transform.position.x, Core.transform.position.y - target.WalkTo.transform.position.y);
				float anglesDelta = orientation - diffAngle;
				// The action runs only within 60 degrees on either side.
				if(anglesDelta > -60 && anglesDelta < 60) {
					Core.ExecuteAction(action, this);
				}
			}
			
			Randomize();
		}
	}
}
