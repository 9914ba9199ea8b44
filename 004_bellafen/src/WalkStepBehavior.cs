/*
 * Drives walking animation and footstep sounds for a grounded character from its x movement
 * relative to the current ground object. LateUpdate runs the animation pass, then the sound pass,
 * only while grounded. Ground events move the stored x baselines into the new ground's frame.
 * Pickup and drop events switch the wield overlays, and push ray events set the push target.
 * Overlay and push clips copy the walk clip's time so they stay in step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WalkStepBehavior : WightBehavior {
	
	/// <summary>
	/// Used as animation parameters and as speed bands for step sounds; an empty array disables the
	/// animation pass only.
	/// </summary>
	public float[] speedsteps;
	/// <summary>
	/// Distance between step sounds for each speed band; an empty array disables step sounds.
	/// </summary>
	public float[] soundsteps;
	protected GameObject ground;
	/// <summary>
	/// These x baselines are relative to ground, or world x when there is none.
	/// </summary>
	protected float lastStepXPosition;
	protected float lastSoundStepXPosition;
	protected float lastSoundStepTime;
	protected float lastFrameXPosition;
	protected float lastXDelta;
	
	public float standStartDelay;
	public float standMaxVelocity = 1;
	public AnimationDef standAnimation = new AnimationDef() {
		animations = new AnimationClipDef[] { new AnimationClipDef() { animation = "idleStanding" } },
		setup = AnimationConfig.SetupType.WalkStand
	};
	
	public float stepRatio = 0.15f;
	public AnimationDef walkAnimation = new AnimationDef() {
		animations = new AnimationClipDef[] { new AnimationClipDef() { animation = "walk" } },
		setup = AnimationConfig.SetupType.Walk
	};
	
	protected Rigidbody pushTarget;
	/// <summary>
	/// Push starts above max and continues while above min, so speeds in between don't flicker.
	/// </summary>
	public Range pushTriggerRange = new Range(0.1f, 0.5f);
	protected string pushRayName = "push";
	
	public bool walkWieldLeft;
	public AnimationDef walkWieldLeftAnimation = new AnimationDef() {
		animations = new AnimationClipDef[] { new AnimationClipDef() { animation = "WalkWeaponLeft" } },
		setup = AnimationConfig.SetupType.WalkWeaponLeft
	};
	protected bool isWieldingLeft;

	public bool walkWieldRight;
	public AnimationDef walkWieldRightAnimation = new AnimationDef() {
		animations = new AnimationClipDef[] { new AnimationClipDef() { animation = "WalkWeaponRight" } },
		setup = AnimationConfig.SetupType.WalkWeaponRight
	};
	protected bool isWieldingRight;
	
	public AnimationDef pushAnimation;
	
	/// <summary>
	/// Zero means the stand delay is not being timed.
	/// </summary>
	protected float standConditionStart;
	protected AnimationHelper.AnimationData standData;
	protected AnimationHelper.AnimationData walkData;
	protected AnimationHelper.AnimationData walkWieldLeftData;
	protected AnimationHelper.AnimationData walkWieldRightData;
	protected AnimationHelper.AnimationData pushData;
	
	
	[Helper]
	protected GroundingHelper grounding;
	[Helper]
	protected SpatialHelper spatial;
	[Helper]
	protected AnimationHelper animator;
	[Helper]
	protected SoundHelper sounds;
	
	
	protected override void UpdateConsumers(bool register) {
		base.UpdateConsumers(register);
		
		events.Consume<PickupEventArgs>("PICKED_UP", OnPickup, register);
		events.Consume<PickupEventArgs>("DROPPED", OnDrop, register);
		events.Consume<CollisionRayHitEventArgs>("RAY_HIT", OnRayHit, register);
		events.Consume<CollisionRayEventArgs>("RAY_MISS", OnRayMiss, register);
		events.Consume<GroundingSensorEventArgs>("GROUNDING_ENTER", OnGroundingEnter, register);
		events.Consume<GroundingSensorEventArgs>("GROUND_CHANGE", OnGroundChange, register);
	}
	
	protected void OnPickup(object sender, PickupEventArgs args) {
		if(args.Slot == PickupHelper.PickupSlot.Right) {
			walkWieldRight = true;
		} else if(args.Slot == PickupHelper.PickupSlot.Left) {
			walkWieldLeft = true;
		}
	}
	protected void OnDrop(object sender, PickupEventArgs args) {
		if(args.Slot == PickupHelper.PickupSlot.Right) {
			walkWieldRight = false;
		} else if(args.Slot == PickupHelper.PickupSlot.Left) {
			walkWieldLeft = false;
		}
	}
	
	protected void OnRayHit(object sender, CollisionRayHitEventArgs args) {
		if(args.Name == pushRayName) {
			// A hit without a rigidbody keeps the previous push target.
			if(args.Info.rigidbody != null) {
				pushTarget = args.Info.rigidbody;
			}
		}
	}
	
	protected void OnRayMiss(object sender, CollisionRayEventArgs args) {
		if(args.Name == pushRayName) {
			pushTarget = null;
		}
	}

	protected void OnGroundingEnter(object sender, GroundingSensorEventArgs args) {
		UpdateGround(args.Ground);
		// Resets the sound baselines on landing so distance covered in the air does not trigger a
		// step.
		lastFrameXPosition = lastSoundStepXPosition = GroundPosition().x;
		lastSoundStepTime = Time.time;
	}
	
	protected void OnGroundChange(object sender, GroundingSensorEventArgs args) {
		UpdateGround(args.Ground);
	}
	
	/// <summary>
	/// Moves the stored baselines into the new ground's frame. Old ground at x 10, new at x 4, and
	/// a stored value of 2 (world 12) becomes 8, still world 12. Without an old ground, the values
	/// were world x and the new ground's position is subtracted.
	/// </summary>
	protected void UpdateGround(GameObject newGround) {
		Vector3 deltaPos;
		if(ground != null) {
			deltaPos = ground.transform.position - newGround.transform.position;
		} else {
			deltaPos = -newGround.transform.position;
		}
		
		lastFrameXPosition += deltaPos.x;
		lastStepXPosition += deltaPos.x;
		lastSoundStepXPosition += deltaPos.x;
		
		ground = newGround;
	}
	
	protected Vector3 GroundPosition() {
		// An offset only; the ground's rotation is not applied.
		if((bool)ground) {
			return Core.transform.position - ground.transform.position;
		} else {
			return Core.transform.position;
		}
	}
	
	protected override void OnEnable() {
		base.OnEnable();
		// Clears the cached clip and state so the next walk Play chooses them again.
		if(walkData != null) {
			walkData.selectedClip = null;
			walkData.selectedState = null;
			walkData.lastSelectedState = null;
		}
	}
	
	protected void LateUpdate() {
		// Airborne frames are skipped, so the baselines wait for the landing rebase.
		if(!IsInitialized || !grounding.IsGrounded)
			return;
		
		AnimationLateUpdate();
		SoundLateUpdate();
	}
	
	protected void AnimationLateUpdate() {
		if(speedsteps.Length == 0)
			return;
		
		float xDelta = GroundPosition().x-lastStepXPosition;
		float velocity = Mathf.Abs(xDelta/Time.deltaTime);
		// Distance since the last walk update divided by this frame's deltaTime, e.g. 0.01 in 0.02
		// s gives 0.5, below the default 1, so the wight stands.
		bool stand = velocity < standMaxVelocity;
		if(standData != null && !stand) {
			animator.Stop(standData);
			standData = null;
			standConditionStart = 0;
		} else if(standData == null && stand) {
			// With delay 0 it stands at once; otherwise the first standing frame records a time,
			// e.g. 3.0 with delay 0.5, and the stand clip starts on the first frame after 3.5.
			if(standStartDelay == 0 || (standConditionStart > 0 && standConditionStart+standStartDelay < Time.time)) {
				standConditionStart = 0;
				standData = animator.Play(standAnimation, true);
				// Plays a closing step unless one sounded within the last 0.5 s.
				if(lastSoundStepTime+0.5f < Time.time)
                	SoundStep();
				lastXDelta = 0;
				lastFrameXPosition = lastSoundStepXPosition = GroundPosition().x;
				lastSoundStepTime = Time.time;
			} else if(standConditionStart == 0) {
				standConditionStart = Time.time;
			}
		} else if(standData == null && !stand) {
			// Moving again cancels a pending stand delay.
			standConditionStart = 0;
		}
		
		bool resetPushData = true;
		if(pushTarget != null) {
			float pushVelocity = pushTarget.velocity.magnitude;
			float pushSign = Mathf.Sign(pushTarget.transform.position.x - Core.transform.position.x);
			// Pushing runs while walk input points toward the target, or while the target's speed
			// exceeds the hysteresis bound.
			if((bellafen.Input.Switch.Board.GetBinary("Walk") && Mathf.Sign(bellafen.Input.Switch.Board.GetLinear("Walk")) == pushSign) || (pushData == null ? pushVelocity > pushTriggerRange.max : pushVelocity > pushTriggerRange.min)) {
				resetPushData = false;
				if(pushData == null) {
					pushData = animator.Play(pushAnimation, true);
				}
			}
		}
		
		if(resetPushData && pushData != null) {
			animator.Stop(pushData);
			pushData = null;
		}
		
		// The walk clip is updated only after movement, and walkData is passed back in so the
		// animator can continue it; sameDirection is true when facing is within 90 degrees of the
		// movement.
		if(!Mathf.Approximately(xDelta, 0)) {
			SpatialHelper.Direction dir = spatial.GetHorizontalDirection(new Vector3(xDelta, 0, 0));
			Angle lookAngle = SpatialHelper.rotation[SpatialHelper.dirToRot[dir]];
			Angle currAngle = new Angle(Core.transform.eulerAngles.y);
			bool sameDir = currAngle.Distance(lookAngle) <= 90;
			walkData = animator.Play(walkAnimation, false, new System.Collections.Hashtable() {
				{"speedsteps", speedsteps},
				{"stepRatio", stepRatio},
				{"xDistance", xDelta},
				{"sameDirection", sameDir}
			}, walkData);
			lastStepXPosition = GroundPosition().x;
		}
		
		// Each overlay starts and stops once per change of its flag.
		if(walkWieldLeft && !isWieldingLeft) {
			isWieldingLeft = true;
			walkWieldLeftData = animator.Play(walkWieldLeftAnimation, true);
		} else if(!walkWieldLeft && isWieldingLeft) {
			isWieldingLeft = false;
			animator.Stop(walkWieldLeftData);
		}
		if(isWieldingLeft && walkWieldLeftData.selectedState != null && walkData != null && walkData.selectedState != null) {
			walkWieldLeftData.selectedState.time = walkData.selectedState.time;
		}
		
		if(walkWieldRight && !isWieldingRight) {
			isWieldingRight = true;
			walkWieldRightData = animator.Play(walkWieldRightAnimation, true);
		} else if(!walkWieldRight && isWieldingRight) {
			isWieldingRight = false;
			animator.Stop(walkWieldRightData);
		}
		if(isWieldingRight && walkWieldRightData.selectedState != null && walkData != null && walkData.selectedState != null) {
			walkWieldRightData.selectedState.time = walkData.selectedState.time;
		}
		
		if(pushData != null && pushData.selectedState != null && walkData != null && walkData.selectedState != null) {
			pushData.selectedState.time = walkData.selectedState.time;
		}
	}
	
	protected void SoundLateUpdate() {
		// No step sounds while the stand clip plays.
		if(soundsteps.Length == 0 || standData != null)
			return;
		
		float absVel = Mathf.Abs(spatial.RootVelocity().x);
		
		int index;
		// Finds the band: speedsteps {1, 3} with speed 2 stops at 1, giving band 0; speed 4 gives
		// 1; speed 0.5 gives 0. The result is clamped to the last soundsteps entry.
		for(index=0; index<speedsteps.Length && speedsteps[index]<=absVel; index++);
		index = System.Math.Min(System.Math.Max(0, index-1), soundsteps.Length-1);
		float stepDelta = (float)soundsteps[index];
		
		float dist1 = (GroundPosition().x-lastSoundStepXPosition);
		float dist2 = GroundPosition().x - lastFrameXPosition;
		// Moving more than 0.1 against the last recorded direction counts as a step, even before
		// stepDelta is covered.
		if(Mathf.Abs(dist2) > 0.1f && Mathf.Sign(dist2) != Mathf.Sign(lastXDelta) && lastXDelta != 0) {
			SoundStep(index);
		} else if(Mathf.Abs(dist1) > (float)stepDelta) {
			SoundStep(index);
		} else {
			UpdateXDelta();
		}
	}
	
	/// <summary>
	/// The baseline moves only after more than 0.1 of travel, so small jitter does not flip the
	/// recorded direction.
	/// </summary>
	protected void UpdateXDelta() {
		float xDelta = (GroundPosition().x - lastFrameXPosition);
		if(Mathf.Abs(xDelta) > 0.1f) {
			lastXDelta = xDelta;
			lastFrameXPosition = GroundPosition().x;
		}
	}
	
	/// <summary>
	/// Updates the direction first, then keeps steps at least 0.2 s apart and returns false when
	/// too soon.
	/// </summary>
	protected bool SoundStep(int index = 0) {
		UpdateXDelta();
		if(lastSoundStepTime + 0.2f > Time.time)
			return false;
		// A Silent ground plays nothing, but the time and position below still update as for a
		// step.
		if(grounding.GroundType != "Silent") {
			string groundType = StrangeObject.SimpleGroundType(grounding.GroundType);
			// The band index selects the step variant.
			sounds.PlayExtended("Step", index.ToString(), groundType, "Ground");
		}
		lastSoundStepTime = Time.time;
		lastSoundStepXPosition = GroundPosition().x;
		return true;
	}
	
	/// <summary>
	/// Plays a step now and another after 0.2 s, the smallest gap SoundStep accepts.
	/// </summary>
	protected IEnumerator DoubleSoundStep(int index = 0) {
		SoundStep(index);
		yield return new WaitForSeconds(0.2f);
		SoundStep(index);
	}
}
