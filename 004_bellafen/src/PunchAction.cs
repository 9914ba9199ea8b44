/*
 * Defines a punch action and a particle entry type. PunchAction holds the punch's tuning: hit
 * spheres ahead of the character, strength and direction, animations, and names of follow-up
 * actions for different hit outcomes. It exposes timeToAction and the spheres through the
 * PunchHelper.IPunchAction properties. CanExecute requires the onlyWith slot to be usable when one
 * is set and the grounding restriction to hold. Execute starts PunchAnimationCoroutine with the
 * context, and Cleanup stops both animations only when waitForAnimationEnd is set.
 */
using System;
using UnityEngine;

/// <summary>
/// Pairs a relation string with a particle prefab; Serializable so Unity can show and save it in
/// the inspector.
/// </summary>
[Serializable]
public class PunchParticles
{
	public string relation;
	public GameObject particles;
}

public partial class PunchAction : WightAction, PunchHelper.IPunchAction
{
	public bool punchParticles;
	public float strength = 100f;
	/// <summary>
	/// Default push is mostly forward with a slight upward lift.
	/// </summary>
	public Vector3 direction = new Vector3(1, 0.3f, 0);
	public HurtType hurtType = HurtType.Simple | HurtType.Directional | HurtType.Energetic;
	public bool turnToTarget = true;
	public bool invertYDirectionWhileFlying = false;
	public bool ignoreStandingOn = true;
	
	[WightAction]
	public string hitAction;
	[WightAction]
	public string hitCriticalAction;
	[WightAction]
	public string hitDropAction;
	[WightAction]
	public string hitBreakAction;
    public string punchTarget;
	[WightAction]
	public string hitTargetAction;
	/// <summary>
	/// Default hit area: three half-unit spheres in a short arc ahead of the character, at heights
	/// 0.5, 0 and -0.5.
	/// </summary>
	public PunchHelper.BasicPunchSphere[] spheres = new PunchHelper.BasicPunchSphere[] {
		new PunchHelper.BasicPunchSphere {
			position = new Vector3(0.75f, 0.5f, 0f),
			radius = 0.5f,
		},
		new PunchHelper.BasicPunchSphere {
			position = new Vector3(1f, 0f, 0f),
			radius = 0.5f,
		},
		new PunchHelper.BasicPunchSphere {
			position = new Vector3(0.75f, -0.5f, 0f),
			radius = 0.5f,
		},
	};
	[Category("Timing & Actions")]
	public float turnDelay;
	public float turnSpeedFactor;
	[Category("Visuals")]
	public AnimationDef punchAnimation = new AnimationDef {
		animations = new AnimationClipDef[] {
			new AnimationClipDef { animation = "punch" },
			new AnimationClipDef { animation = "snap1" },
			new AnimationClipDef { animation = "smash" },
			new AnimationClipDef { animation = "punchReverse1" },
			new AnimationClipDef { animation = "punchReverse2" }},
		setup = AnimationConfig.SetupType.Punch,
	};
	public AnimationDef punchLegAnimation;
	[Category("Jump Punch")]
	public Vector3 jumpDirection = Vector3.zero;
	public float jumpStrength;
	[Helper] protected SpatialHelper spatial;
	[Helper] protected AnimationHelper animator;
	[Helper] protected PunchHelper punch;
	[Helper] protected PickupHelper pickup;
	[Helper] protected  GroundingHelper grounding;
	[Helper] protected SoundHelper sounds;
	[Category("Restrictions")]
	public PickupHelper.PickupSlotNone onlyWith;
	public GroundingHelper.Restriction groundingRestriction;
	public float timeToAction = 0.5f;
	public bool waitForAnimationEnd = true;
	public float punchDuration;
	public bool continuousPunch;
	public bool abortPunchOnHit = false;
	
	public float TimeToAction {
		get {
			return timeToAction;
		}
	}
	
	public PunchHelper.BasicPunchSphere[] Spheres {
		get {
			return spheres;
		}
	}
	
	public PunchAction()
	{
		if (type == null) {
			type = "punch";
		}
		
		contextType = typeof(EmptyTargetWightActionContext);
	}
	
	public override void Load ()
	{
		base.Load ();
	}
	
	public override bool CanExecute (WightActionContext context)
	{
		// A zero PickupSlotNone value means no slot requirement, so the check is skipped.
		if (onlyWith != (PickupHelper.PickupSlotNone)0 && !pickup.CanUsePickupInSlot(onlyWith)) {
			return false;
		}
		
		return grounding.CheckRestriction(groundingRestriction);
	}
	
	public override void Execute (WightActionContext context)
	{
		base.Execute(context);
		StartCoroutine(PunchAnimationCoroutine((EmptyTargetWightActionContext)context));
	}
	
	protected override void Cleanup (WightActionContext context, bool successful)
	{
		base.Cleanup (context, successful);
		// When the animation is not awaited, it is left playing after the action ends.
		if (waitForAnimationEnd) {
			animator.Stop(context.animationData);
			animator.Stop(context.animationData2);
		}
	}
	
	
}
