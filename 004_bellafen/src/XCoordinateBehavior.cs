/*
 * Each frame it measures the WalkTo target's offset from Core. Once the target has stayed within
 * xOffset horizontally for more than 0.3 s, it runs aboveAction, evenAction or belowAction by
 * vertical offset. The counter is not reset, so the action repeats every frame.
 */
using UnityEngine;

public class XCoordinateBehavior : WightBehavior
{
	private float timeCounter;

	[Helper]
	protected TargetHelper targetHelper;
	
	public float xOffset = 1f;
	public float yOffset = 5f;
	private float offsetTimer = 0.3f;

	[WightAction]
	public string belowAction = string.Empty;
	[WightAction]
	public string evenAction = string.Empty;
	[WightAction]
	public string aboveAction = string.Empty;

	void Update()
	{
		if (targetHelper.WalkTo == null) return;

		Vector3 loc = targetHelper.WalkTo.transform.position - Core.transform.position;

		if (System.Math.Abs (loc.x) < xOffset) 
		{
			timeCounter += Time.deltaTime;
		} 
		else 
		{
			timeCounter = 0f;
		}

		if (timeCounter > offsetTimer) {

			// With yOffset 5: y 6 gives above, y 0 gives even, and y -5 gives below, since the
			// boundary fails the strict check.
			if (loc.y > yOffset) 
			{
				Core.ExecuteAction (aboveAction, this);
			} else if (loc.y > -yOffset) 
			{
				Core.ExecuteAction (evenAction, this);
			} else 
			{
				Core.ExecuteAction (belowAction, this);
			}
		}
	}
}
