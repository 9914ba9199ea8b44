/*
 * Flies the critter to a point altitude above inspectTarget, making that target the banshee's
 * Target in the meantime, and hands over to the inspecting state once within minDistance.
 */
using UnityEngine;

public class BansheeMarioPrepareForInspecting : BansheeMarioState
{
	
	
	[HideInInspector]
	public Transform inspectTarget;
	
	public float movementForce = 50f;
	public float altitude = 1f;
	public float minDistance = 0.1f;
	
	public override void EnterState (BansheeMarioState lastState)
	{
		// FixedUpdate and Update steer by banshee.Target, so the target has to be set here on
		// entry.
		banshee.Target = inspectTarget;
		IgnoreCollision.For(gameObject, inspectTarget.gameObject, Mathf.Infinity);
	}
	
	public override void ExitState (BansheeMarioState nextState)
	{
		IgnoreCollision.Nomore(gameObject, inspectTarget.gameObject);
		// Clears the Target that was set on entry.
		banshee.Target = null;
	}
	
	private void FixedUpdate() {
		
		Vector3 courseTarget = banshee.Target.position;
		courseTarget += new Vector3(0, altitude, 0);
		
		Vector3 targetDir = courseTarget - transform.position;
		
		float distance = targetDir.magnitude;
		
		// The pull grows with distance up to a cap of 10 units, e.g. at distance 4 the force is
		// 0.4 × 50 = 20, and at 10 or more it is the full 50.
		targetDir = targetDir.normalized * Mathf.Clamp(distance, 0, 10f) * 0.1f;
		
		rigidbody.AddForce(targetDir * movementForce);
		
		
		if(distance < minDistance)
			
		{
			// The target and the spring point are passed on before SetState, because the
			// inspecting state's EnterState reads both.
			banshee.GetState<BansheeMarioInspecting>().inspectTarget = inspectTarget;
			banshee.GetState<BansheeMarioInspecting>().inspectTargetPosition = courseTarget;
			banshee.SetState<BansheeMarioInspecting>();
		}
	}
	
	private void Update() {
		Vector3 lookDir = banshee.Target.position - transform.position;
		var toRotation = Quaternion.LookRotation( lookDir, Vector3.up );
		transform.rotation = Quaternion.RotateTowards(transform.rotation, toRotation, Time.deltaTime * 180);
	}
}
