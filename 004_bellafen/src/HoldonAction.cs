/*
 * Attaches the character to a steep surface with a hinge joint. CanExecute casts each configured
 * ray from a facing-adjusted position and stores the first ray whose hit normal is steeper than
 * holdonMinSlope, together with its hit, in the context. The coroutine sweeps the rigidbody along
 * that ray, creates the joint named by JOINT_NAME, anchors it at the hit point and connects it to
 * the hit rigidbody.
 */
using UnityEngine;
using System;
using System.Collections;

public class HoldonAction : WightAction
{
	public class HoldonWightActionContext : @WightActionContext {
		public HoldonRay ray;
		public RaycastHit hitInfo;
	}
	
	[Serializable]
	public class HoldonRay {
		public Vector3 position;
		public Vector3 direction;
		public float length;
	}
	
	public const string JOINT_NAME = "holdon";
	
	public HoldonRay[] holdonRays;
	
	public bool debugRays = true;
	
	/// <summary>
	/// Angle in degrees between the hit normal and world up that must be exceeded; the default 90
	/// accepts only normals pointing below horizontal, such as overhangs.
	/// </summary>
	public float holdonMinSlope = 90;
	public float holdonTime = 5;
	
	
	[Helper] protected JointHelper joints;
	[Helper] protected SpatialHelper spatial;
	[Helper] protected LayerHelper layers;
	
	public HoldonAction()
	{
		if (type == null) {
			type = JOINT_NAME;
		}
		
		contextType = typeof(HoldonWightActionContext);
	}
	
	public override bool CanExecute(WightActionContext context)
	{
		HoldonWightActionContext cxt = context as HoldonWightActionContext;
		
		RaycastHit hit = new RaycastHit();
		// Rays are tried in array order and the first qualifying hit wins.
		foreach (var h in holdonRays) {
			Vector3 position = Core.transform.position + spatial.HorizontalPosition (h.position);
			Vector3 direction = spatial.HorizontalDirection(h.direction);
			if(DebugViz.Raycast (position, direction, out hit, spatial.ApplyScale(h.length), layers.DefaultCollisionMask, debugRays)
				&& Vector3.Angle(hit.normal, Vector3.up) > holdonMinSlope)
			{
				cxt.ray = h;
				cxt.hitInfo = hit;
				return true;
			}
		}
		
		return false;
	}
	
	public override void Execute(WightActionContext context)
	{
		base.Execute (context);
		
		StartCoroutine(HoldonCoroutine(context as HoldonWightActionContext));
	}
	
	protected IEnumerator HoldonCoroutine(HoldonWightActionContext context)
	{
		// Sweep to check for any bumps
		RaycastHit info;
		Vector3 direction = spatial.HorizontalDirection(context.ray.direction);
		// Moves the body by the swept distance so it reaches the surface before the joint is
		// anchored.
		if (Core.rigidbody.SweepTest(direction, out info, spatial.ApplyScale(context.ray.length))) {
			Core.transform.position += (direction * info.distance);
		}
		
		HingeJoint joint = joints.AddJoint<HingeJoint>(JOINT_NAME);
		
		// Without a joint nothing can be connected, so the action aborts.
		if(joint == null) {
			Abort(context);
			yield break;
		}
		
		joint.connectedBody = context.hitInfo.rigidbody;
		
		joint.anchor = Core.transform.InverseTransformPoint(context.hitInfo.point);
		joint.axis = Core.transform.InverseTransformDirection(Vector3.forward);
		
		Complete(context);
	}
	
	protected override void Cleanup (WightActionContext context, bool successful)
	{
		base.Cleanup (context, successful);
		
	}

}
