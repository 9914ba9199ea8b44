/*
 * Jumps and punches in one action. It applies a local up and forward force, turns toward the
 * action direction and waits for the turn to finish, then plays the punch animation. After
 * timeToAction it overlaps each configured sphere once, knocking back and hurting what it finds.
 * After the rest of the animation it completes and starts hitFollowAction or missFollowAction,
 * depending on whether anything was struck.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class JumpPunchAction : WightAction
{
	[Serializable]
	public class PunchSphere {
		public Vector3 position;
		public float radius;
		public float strength;
		public Vector3 direction;
	}
	
	public float baseStrength = 2000;
	
	/// <summary>
	/// Used with AddRelativeForce in the default force mode, so they act in the body's local frame,
	/// with y up and z forward.
	/// </summary>
	public float jumpForceForward = 4000;
	public float jumpForceUp = 1500;
	
	public HurtType hurtType;
	
	public PunchSphere[] spheres = new PunchSphere[] {
		new PunchSphere() {
			position = new Vector3(0.75f, 0.5f, 0),
			radius = 0.5f,
			strength = 1,
			direction = new Vector3(1, 0.5f, 0),
		},
		new PunchSphere() {
			position = new Vector3(1, 0, 0),
			radius = 0.5f,
			strength = 1,
			direction = new Vector3(1, -0.5f, 0),
		},
		new PunchSphere() {
			position = new Vector3(0.75f, -0.5f, 0),
			radius = 0.5f,
			strength = 1,
			direction = new Vector3(1, -1, 0),
		},
	};
	
	public float timeToAction = 0.5f;
	public AnimationDef punchAnimation = new AnimationDef() {
		animations = new AnimationClipDef[]{
			new AnimationClipDef() {
				animation = "punch",
			},
			new AnimationClipDef() {
				animation = "snap1",
			},
			new AnimationClipDef() {
				animation = "smash",
			},
			new AnimationClipDef() {
				animation = "punchReverse1",
			},
			new AnimationClipDef() {
				animation = "punchReverse2",
			},
		},
		setup = AnimationConfig.SetupType.Punch,
	};
	
	public string punchSound;
	public string hitSound;
	public string missSound;
	
	public string hitFollowAction;
	public string missFollowAction;
	
	[Helper] protected SpatialHelper spatial;
	[Helper] protected AnimationHelper animator;
	
	public JumpPunchAction() {
		if (type == null) {
			type = "punch";
		}
		
		contextType = typeof(EmptyTargetWightActionContext);
	}
	
	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		StartCoroutine(JumpPunchActionCoroutine((EmptyTargetWightActionContext)context));
	}
	
	public void JumpNow()
	{
		Core.rigidbody.AddRelativeForce(0, jumpForceUp, jumpForceForward);
	}
	
	protected IEnumerator JumpPunchActionCoroutine(EmptyTargetWightActionContext context)
	{
		JumpNow();
		
		float totalTime = 0;
		
		Vector3 direction = spatial.ActionDirection(context);
		
		yield return StartCoroutine(Core.ExecuteActionAndWait("turn", direction, 1));
		
		context.animationData = animator.PlayOnce(punchAnimation);
		totalTime = animator.GetLength(context.animationData, false);
		
		yield return new WaitForSeconds(timeToAction);
		
		// Tracks struck rigidbodies so an object inside several spheres, or with several colliders
		// on one rigidbody, is hit only once; the owner's rigidbody is always skipped.
		List<Rigidbody> alreadyHit = new List<Rigidbody>();
		foreach (var sphere in spheres)
		{
			var position = Core.transform.position + spatial.HorizontalPosition(sphere.position, direction.x);
			var radius = spatial.ApplyScale(sphere.radius);
			
			Collider[] colliders = Physics.OverlapSphere(position, radius);
			if (colliders.Length == 0) {
				continue;
			}
			
			// Knockback is the normalized sphere direction, oriented using direction.x, times
			// sphere strength and baseStrength; strength 1 with the default base of 2000 gives an
			// impulse of magnitude 2000.
			Vector3 hitVector = spatial.HorizontalDirection(sphere.direction, direction.x).normalized * sphere.strength * baseStrength;
			
			foreach (Collider coll in colliders) {
				if (coll.attachedRigidbody == Core.rigidbody || alreadyHit.Contains(coll.attachedRigidbody)) {
					continue;
				}
				
				if (coll.attachedRigidbody != null && ! coll.attachedRigidbody.isKinematic) {
					// Velocity is zeroed first so the impulse sets the outgoing motion instead of
					// adding to existing speed.
					coll.attachedRigidbody.velocity = new Vector3(0,0,0);
					coll.attachedRigidbody.AddForce(hitVector, ForceMode.Impulse);
				}
				
				// Hurt is applied even to colliders with no rigidbody or a kinematic one.
				Hurt.Apply (this, coll.gameObject, hurtType);
						
				alreadyHit.Add(coll.attachedRigidbody);
			}
		}
		
		// Waits for the rest of the clip; a 1.5 s animation with timeToAction 0.5 waits 1 s.
		yield return new WaitForSeconds(totalTime - timeToAction);
		
		Complete (context);
		
		if (alreadyHit.Count > 0) {
			if (hitFollowAction != string.Empty) {
				Core.ExecuteAction(hitFollowAction, this);
			}
		} else if (missFollowAction != string.Empty) {
			Core.ExecuteAction(missFollowAction, this);
		}
	}
	
	protected override void Cleanup (WightActionContext context, bool successful)
	{
		base.Cleanup (context, successful);
		
		animator.Stop(context.animationData);
	}
	
}
