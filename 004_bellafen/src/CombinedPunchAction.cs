/*
 * Runs a timed punch as a coroutine. It turns toward the action direction, optionally adds a jump
 * impulse, and plays the punch animation and sound. It then waits timeToAction and sphere-punches
 * repeatedly for punchDuration, using the configuration chosen in Load. Each pass can start
 * follow-up actions by hit kind, picks a hit sound from the hardness of the highest struck object,
 * and spawns relation-matched particles at most once per prefab. The grounding restriction and the
 * context's executing flag are rechecked at each stage, and Cleanup stops the animation. Load must
 * run before CanExecute, since both read config.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CombinedPunchAction : WightAction, PunchHelper.IPunchAction
{
	/// <summary>
	/// Punch parameters resolved in Load. When onlyWith is anything but None, CanExecute requires a
	/// usable pickup in that slot.
	/// </summary>
	[Serializable]
	public class PunchConfiguration {
		
		public float strength;
		public Vector3 direction;
		public HurtType hurtType;
		public PickupHelper.PickupSlotNone onlyWith;
		public bool invertYDirectionWhileFlying;
		public bool abortPunchOnHit;
	}
	
	/// <summary>
	/// Length in seconds of the repeated punch phase after timeToAction; zero still gives one punch
	/// pass because the do-while body runs before its time check.
	/// </summary>
	public float punchDuration;
	public float jumpStrength;
	public GroundingHelper.Restriction groundingRestriction;
	
	[WightAction] public string hitAction;
	[WightAction] public string hitCriticalAction;
	[WightAction] public string hitDropAction;
	[WightAction] public string hitBreakAction;
	
	/// <summary>
	/// Punch volumes as local offsets, passed to SpherePunch on every pass and used through
	/// LowestPoint to place spawned particles.
	/// </summary>
	public PunchHelper.BasicPunchSphere[] spheres = new PunchHelper.BasicPunchSphere[] {
		new PunchHelper.BasicPunchSphere() {
			position = new Vector3(0.75f, 0.5f, 0),
			radius = 0.5f,
		},
		new PunchHelper.BasicPunchSphere() {
			position = new Vector3(1, 0, 0),
			radius = 0.5f,
		},
		new PunchHelper.BasicPunchSphere() {
			position = new Vector3(0.75f, -0.5f, 0),
			radius = 0.5f,
		},
	};
	
	public float timeToAction = 0.5f;
	public bool turnToTarget = true;
	public bool ignoreStandingOn = true;
	public bool punchParticles;
	
	public Vector3 jumpDirection = Vector3.zero;
	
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
	
	public bool useDefaultConfig = true;
	public PunchConfiguration customConfig = new PunchConfiguration();
	/// <summary>
	/// Set only in Load, so CanExecute and the coroutine depend on Load having run first.
	/// </summary>
	private PunchConfiguration config;
	
	[Helper] protected SpatialHelper spatial;
	[Helper] protected AnimationHelper animator;
	[Helper] protected PunchHelper punch;
	[Helper] protected PickupHelper pickup;
	[Helper] protected GroundingHelper grounding;
	[Helper] protected SoundHelper sounds;
	
	public CombinedPunchAction() {
		// Only assigns the default type when no type has been set yet.
		if (type == null) {
			type = "timedpunch";
		}
		
		contextType = typeof(EmptyTargetWightActionContext);
	}
	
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
	
	public override void Load()
	{
		base.Load();
		// Falls back to customConfig when no DefaultPunchConfig is registered, so a missing global
		// config does not leave config unset.
		if (useDefaultConfig) {
			DefaultPunchConfig c = Core.GetConfig<DefaultPunchConfig>();
			if (c != null) {
				config = c.config;
			} else {
				config = customConfig;
			}
		} else {
			config = customConfig;
		}
	}
	
	public override bool CanExecute (WightActionContext context)
	{
		if (config.onlyWith != PickupHelper.PickupSlotNone.None
			&& ! pickup.CanUsePickupInSlot(config.onlyWith))
		{
			return false;
		}
		
		return grounding.CheckRestriction(groundingRestriction);
	}
	
	public override void Execute(WightActionContext context)
	{
		base.Execute(context);
		StartCoroutine(PunchAnimationCoroutine((EmptyTargetWightActionContext)context));
	}
	
	protected IEnumerator PunchAnimationCoroutine(EmptyTargetWightActionContext context)
	{
		// Computed once at start; the turn, jump and particle rotation use this snapshot, while
		// each punch pass reads the current facing instead.
		Vector3 direction = spatial.ActionDirection(context);
		
		if (turnToTarget) {
			Core.ExecuteAction("turn", direction, 1);
		}
		
		// The jump needs both a positive strength and a nonzero direction; the horizontal
		// direction is oriented using direction.x and applied as an instant velocity change.
		if (jumpStrength > 0 && jumpDirection.sqrMagnitude > 0) {
			Vector3 horizontalJumpDir = spatial.HorizontalDirection(jumpDirection, direction.x);
			Core.rigidbody.AddForce(horizontalJumpDir * jumpStrength, ForceMode.VelocityChange);
		}
		
		context.animationData = animator.PlayOnce(punchAnimation);
		// Total clip length, used at the end to wait out what remains of the animation after the
		// wind-up and punch phases.
		float totalTime = animator.GetLength(context.animationData, false);
		
		sounds.Play(this, "Punch");
		
		// First wait for the time to punch
		if (timeToAction > 0)
		{
			// Polls every frame instead of one WaitForSeconds so cancellation or a failed
			// grounding check is noticed during the wind-up; with timeToAction 0.5 it exits after
			// about half a second unless interrupted.
			float waitTime = Time.time;
			while (context.IsExecuting && grounding.CheckRestriction(groundingRestriction) && waitTime + timeToAction > Time.time) {
				yield return null;
			}
		}
		
		// We stopped waiting
		if (!context.IsExecuting) {
			yield break;
		}
		
		// We have to be grounded to punch
		if (!grounding.CheckRestriction(groundingRestriction))
		{
			Abort(context);
			yield break;
		}
		
		// HIT
		// Add the objects hit to the particle system set
		HashSet<GameObject> particlesPlayed = null;
		Vector3 particlesInstantiatePos = Vector3.zero;
		// The set records which particle prefabs already spawned, so each prefab appears at most
		// once per punch across all passes.
		if (punchParticles) {
			particlesPlayed = new HashSet<GameObject>();
			particlesInstantiatePos = PunchHelper.LowestPoint(spheres);
		}
		
		float startedPunching = Time.time;
		// hurtObjects persists across passes and its count drives abortPunchOnHit;
		// rigidbodyObjects is cleared and refilled on each pass.
		HashSet<GameObject> hurtObjects = new HashSet<GameObject>();
		List<GameObject> rigidbodyObjects = new List<GameObject>();
		
		PunchResult togetherResult = PunchResult.NoHit;
		do
		{
			// Mirrors the configured x by the current facing and flips y while airborne if
			// requested; a configured (1, 1, 0) with a facing x of -1, airborne and inverting,
			// becomes (-1, -1, 0).
			Vector3 dir = config.direction;
			dir.x *= SpatialHelper.direction[spatial.CurrentDirection()].x;
			dir.y *= (config.invertYDirectionWhileFlying && !grounding.IsGrounded) ? -1 : 1;
			
			rigidbodyObjects.Clear();
			
			PunchResult result = punch.SpherePunch(config.strength, dir, config.hurtType, spheres, hurtObjects, ignoreStandingOn, rigidbodyObjects, true);
			
			// Each follow-up completes this action first if it is still running, then starts its
			// own action. Hit and critical are checked independently, so one pass may start both;
			// break takes precedence over drop.
			if (result.IsSet(PunchResult.HitRigidbodies) || result.IsSet(PunchResult.HitHurt))
			{
				if (!string.IsNullOrEmpty(hitAction)) {
					if (context.IsExecuting) {
						Complete(context);
					}
					Core.ExecuteAction(hitAction, this, config.onlyWith);
				}
			}
			
			if (result.IsSet(PunchResult.HitHurtCritical)) {
				if (!string.IsNullOrEmpty(hitCriticalAction)) {
					if (context.IsExecuting) {
						Complete(context);
					}
					Core.ExecuteAction(hitCriticalAction, this, config.onlyWith);
				}
				
			}
			
			if (result.IsSet(PunchResult.BreakWeapon) && !string.IsNullOrEmpty(hitBreakAction)) {
				if (context.IsExecuting) {
					Complete(context);
				}
				Core.ExecuteAction(hitBreakAction, this, config.onlyWith);
			} else if (result.IsSet(PunchResult.DropWeapon) && !string.IsNullOrEmpty(hitDropAction)) {
				if (context.IsExecuting) {
					Complete(context);
				}
				Core.ExecuteAction(hitDropAction, this, config.onlyWith);
			}
				
			// The hit sound plays only on the first pass with any effect. It is chosen from the
			// highest non-trigger object, and the +1000 bias ranks any object with a rigidbody
			// above those without. It tries the object's hardness, then its fallback hardness,
			// then a generic hit sound if something was hurt, else the ground sound.
			if ((togetherResult & PunchResult.EffectMask) == 0 && (result & PunchResult.EffectMask) > 0) {
				GameObject hit = rigidbodyObjects.Where(hitobj => hitobj.collider == null || ! hitobj.collider.isTrigger).OrderByDescending(obj => obj.transform.position.y + (obj.rigidbody != null ? 1000 : 0)).FirstOrDefault();
				if (hit != null) {
					Hardness hardness = StrangeObject.HardnessOf(hit);
					SoundDef hitsfx = sounds.PlaySuffixed("Hit" + hardness, this, "Punch");
					if (hitsfx == null) {
						Hardness fallback = StrangeObject.SoundFallback(hardness);
						hitsfx = sounds.PlaySuffixed("Hit" + fallback, this, "Punch");
						
						if (hitsfx == null) {
							if ((result & (PunchResult.HitHurtCritical | PunchResult.HitHurt)) > 0) {
								sounds.PlaySuffixed("Hit", this, "Punch");
							} else {
								sounds.PlaySuffixed("HitGround", this, "Punch");
							}
						}
					}
				}
			}
			
			// Instantiate the particles for the objects that were affected
			if (punchParticles && (result & PunchResult.EffectMask) > 0 && WightGlobal.SharedInstance != null && WightGlobal.SharedInstance.punchParticles != null && WightGlobal.SharedInstance.punchParticles.Length > 0)
			{
				Vector3 particlesPos = Core.transform.position + spatial.HorizontalPosition(particlesInstantiatePos);
				
				// Identities are gathered only for non-trigger objects; trigger entries stay null
				// and are skipped by the Any check below.
				IEnumerable<string>[] identities = new IEnumerable<string>[rigidbodyObjects.Count];
				
				for(int i = 0; i < rigidbodyObjects.Count; i++) {
					if (rigidbodyObjects[i].collider == null || ! rigidbodyObjects[i].collider.isTrigger) {
						identities[i] = Relations.IdentitiesOf(rigidbodyObjects[i]);
					}
				}
				
				PunchParticles[] ptcls = WightGlobal.SharedInstance.punchParticles;
				for (int i = 0; i < ptcls.Length; i++)
				{
					PunchParticles p = ptcls[i];
					
					if (particlesPlayed.Contains(p.particles)) {
						continue;
					}
					
					// A prefab spawns when any struck object carries its relation, rotated 180
					// degrees about y when the action direction points toward negative x.
					if(identities.Any( ids => ids != null && ids.Contains(p.relation, Relations.Comparer)))
					{
						particlesPlayed.Add(p.particles);
						
						Quaternion rotation = Quaternion.identity;
						if (direction.x < 0) {
							rotation = Quaternion.Euler(0, 180, 0);
						}
						
						GameObject.Instantiate(p.particles, particlesPos, rotation);
					}
				}
			}
			
			
			// Accumulates every pass so the first-hit sound and the final miss check consider the
			// whole punch.
			togetherResult |= result;
			
			// With punchDuration zero the loop never yields and runs one pass, since
			// startedPunching + 0 > Time.time is false within the same frame.
			if (punchDuration > 0) {
				yield return new WaitForFixedUpdate();
			}
		} while (startedPunching + punchDuration > Time.time
			&& (!config.abortPunchOnHit || hurtObjects.Count <= 0)
			&& grounding.CheckRestriction(groundingRestriction)
			&& context.IsExecuting);
		
		// Leaving the loop because execution stopped or grounding failed goes to Abort rather than
		// on to the miss sound and final wait.
		if (! context.IsExecuting || ! grounding.CheckRestriction(groundingRestriction)) {
			Abort(context);
			yield break;
		}
		
		if ((togetherResult & PunchResult.EffectMask) == 0) {
			sounds.PlaySuffixed("Miss", this, "Punch");
		}
		
		// Waits for the rest of the animation; a 1.2 s clip with timeToAction 0.5 and
		// punchDuration 0.3 waits 0.4 s.
		yield return new WaitForSeconds(totalTime - timeToAction - punchDuration);
		if (context.IsExecuting) {
			Complete(context);
		}
	}
	
	/// <summary>
	/// Stops the punch animation after both completion and abort.
	/// </summary>
	protected override void Cleanup (WightActionContext context, bool successful)
	{
		base.Cleanup (context, successful);
		
		animator.Stop(context.animationData);
	}
	
}
