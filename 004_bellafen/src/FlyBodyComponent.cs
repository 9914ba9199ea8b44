/*
 * Drives the pose of a flying critter's body. While it is conscious, FixedUpdate turns it toward
 * the LookAt target at a capped speed and tilts it according to how its velocity differs from the
 * fly behavior's target. While the Conscious feature is off, it curls up, plays the head and body
 * wave animation, nudges itself off its back and finally runs a wake-up coroutine. Eyes are closed
 * by pushing an Eyes feature state under FEATURE_ID and reopened by popping it. Shoot actions
 * tween extraTilt, which FlyRotation adds to the computed tilt.
 */
using UnityEngine;

using Bellafen.Tweener;
using Bellafen.Tweener.Plugins;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

public class FlyBodyComponent : WightComponent
{
	#region Configuration

	/// <summary>
	/// Owner key for PushState and PopState, so the Eyes state this component pushes is popped
	/// under the same owner.
	/// </summary>
	protected const string FEATURE_ID = "FlyBodyComponent";

	public float maxTurnSpeed = 800f;
	public float maxTilt = 30f;
	public float maxTiltAtVelocity = 45f;
	public float tiltSpeed = 0.5f;

	public bool stunned = false;

	public Transform body;
	public Wave[] bodyMovement;

	public Transform head;
	public Wave[] headMovement;

	public float stunnedMinTime = 3f;
	public float turnOnStomachMaxTorque = 1f;
	public float turnOnStomachDelay = 1f;
	public float turnOnStomachInterval = 3f;
	public float turnOnStomachForce = 20f;
	public float turnOnStomachTorque = 10f;

	public float stomachActivationDelay = 2f;

	public float turnOnBackMaxTorque = 3f;
	public float turnOnBackForce = 15f;
	public float turnOnBackDisableTime = 2f;

	public float animationMaxSpeed = 3f;
	public float animationMinAngle = 90f;

	/// <summary>
	/// Facing used when the critter looks one way. FlyRotation adds a 180° yaw to face the other
	/// way, and OnDrop freezes the rotation to this value.
	/// </summary>
	protected Vector3 baseRotation = new Vector3(0f, -90f, 0f);

	private float legSpeed = 4f;
	private float legSpeedRandom = 1f;
	private float animationSpeed = 1f;

	private bool rolledUp = false;
	private bool wakingUp = false;

	/// <summary>
	/// NegativeInfinity means "not set": Time.time minus it is +infinity, so the isTurning and
	/// isCooling comparisons in FixedUpdate come out false.
	/// </summary>
	private float turnOnStomachTime = Mathf.NegativeInfinity;
	private float onBackTime = Mathf.NegativeInfinity;

	[WightAction]
	public string shootSpell;
	private bool isShooting;

	// Helpers

	[Helper]
	protected TargetHelper targets;

	[Helper]
	protected FeatureHelper features;

	[Helper]
	protected BoneHelper bones;

	[Helper]
	protected SpatialHelper spatial;

	#endregion

	protected CritterFlyBehavior behavior;
	protected Animation[] animations;
	protected Collider coll;
	private Quaternion lastRotation;
	protected float lastTilt;
	private bool firstGroundEnter;

	private float extraTilt;

	public override void Initialize ()
	{
		base.Initialize ();

		// Includes inactive children and takes the first match, or null. FlyRotation skips the
		// tilt when this is null.
		behavior = GetComponentsInChildren<CritterFlyBehavior> (true).FirstOrDefault();
		coll = GetComponentInChildren<Collider>();
		animations = GetComponentsInChildren<Animation>();

		// Initial leg speed
		SetAnimationSpeed (1f);

		// Cache bend ranges
		if (head != null)
		{
			// Adds each wave's amplitude min and max to get the span of the summed waves. For
			// example, ranges [-10,10] and [-5,15] give [-15,25]. UpdateAnimation clamps against
			// this span.
			headBendRange = new Range();
			foreach(var wave in headMovement) {
				var range = wave.AmplitudeRange;
				headBendRange.min += range.min;
				headBendRange.max += range.max;
			}
		}
		if (body != null)
		{
			bodyBendRange = new Range();
			foreach(var wave in bodyMovement) {
				var range = wave.AmplitudeRange;
				bodyBendRange.min += range.min;
				bodyBendRange.max += range.max;
			}
		}
	}

	// Behavior

	protected override void UpdateConsumers(bool register)
	{
		base.UpdateConsumers (register);

		events.Consume<FeatureEventArgs>("FEATURE_STATE_CHANGED", OnFeatureChange, register);
		events.Consume<CollisionEventArgs> ("COLLISION_ENTER", CollisionEnter, register);
		events.Consume<HurtEventArgs> ("HITPOINTS_RECEIVED", OnHitpointsReceived, register);
		events.Consume<ExecuteActionEventArgs> ("EXECUTE_ACTION", OnExecuteAction, register);

		events.Consume<EventArgs> ("BUMPED_HEAD", OnBumpedHead, register);
	}

	protected void OnFeatureChange(object sender, FeatureEventArgs args) 
	{
		// The stunned state is recomputed from the feature and toggled only when it differs, so a
		// repeated event with the same state does not toggle twice.
		if (args.Feature.EqualsIgnoreCase ("Conscious")) {
			bool newStunned = !features.IsEnabled("Conscious");
			if (stunned != newStunned)
				ToggleStunned ();
		}
	}

	protected void CollisionEnter(object sender, CollisionEventArgs args)
	{
		// Only the first ground contact after stunning applies the kick: an upward impulse of 20
		// and a forward-axis torque of 10, when the collider's up axis is more than 90° from
		// straight down.
		if (stunned && args.Target.Is ("Ground")) {
			if (firstGroundEnter) {
				bool onBack = Vector3.Angle (coll.transform.up, Vector3.down) > 90;
				if (onBack) {
					rigidbody.AddForce (Vector3.up * 20, ForceMode.Impulse);
					rigidbody.AddTorque (Vector3.forward * 10, ForceMode.Impulse);
				}
			}
			firstGroundEnter = false;
		}
	}

	protected void OnHitpointsReceived(object sender, HurtEventArgs args) {
		// Any hurt except the Book category and Fall restarts the stun timers, which makes the
		// stun last longer.
		if (stunned && Hurt.Category (args.Type) != Hurt.Book && args.Type != Hurt.Fall) {
			ResetStunned ();
		}
	}

	protected void OnExecuteAction(object sender, ExecuteActionEventArgs args) {
		if (args.Action.Type == "Shoot" && args.Action is ShootNewAction) {
			StartCoroutine(ShootCoroutine(args.Context));
		}
	}

	private float headBumpTime = 0;

	protected void OnBumpedHead(object sender, EventArgs args) {
		// FixedUpdate reads this to tilt the body briefly after a bump.
		headBumpTime = Time.time;
	}

	protected void ToggleStunned()
	{
		// When stunning, the rotation snaps to face the target and gets a random-sign impulse of
		// 72 about the local x axis. lastRotation is updated as well, so the later capped turning
		// starts from the snapped pose.
		stunned = !stunned;


		if (stunned) {
			firstGroundEnter = true;

			ResetStunned();

			transform.rotation = lastRotation = FlyRotation(turn: true);
			rigidbody.AddRelativeTorque (Vector3.right * 72 * (float)MathExtensions.RandomSign, ForceMode.Impulse);
			UpdateAnimation (0f);
		} else {
			features.PopState(FEATURE_ID, "Eyes");
			SetAnimationSpeed(1);
		}

		if (head != null)
		{
			var components = head.GetComponents<MonoBehaviour>();
			foreach(var component in components) 
			{
				// The EyesComponent stays enabled, so the eyes still follow the Eyes feature while
				// every other head behaviour is off.
				if (component is EyesComponent)
					continue;

				component.enabled = !stunned;
			}
		}

		if (body != null)
		{
			var components = body.GetComponents<MonoBehaviour>();
			foreach(var component in components) 
			{
				component.enabled = !stunned;
			}
		}
	}

	/// <summary>
	/// Also called on each qualifying hit and on drop, so the stun restarts from now. onStomachTime
	/// set to 0 is not negative, so FixedUpdate keeps it. The stomach delay then counts from time
	/// zero and has already passed once resting ends.
	/// </summary>
	protected void ResetStunned()
	{
		// If the component is waking up, stop
		AbortWakeUp ();


		// Reset times
		stunnedStart = Time.time;

		turnOnStomachTime = Mathf.NegativeInfinity;
		onBackTime = Mathf.NegativeInfinity;
		onStomachTime = 0;

		// Curls up at once: minimumBend becomes 1 with no tween.
		rolledUp = true;
		AnimateBend(0, 1);

		SetAnimationSpeed (0.25f);

		// Close eyes
		if (stunned)
		{
			features.PushState(FEATURE_ID, "Eyes", false);
		}
	}

	/// <summary>
	/// Waits one frame before freezing the rotation at baseRotation.
	/// </summary>
	protected IEnumerator OnDrop()
	{
		if (stunned)
		{
			firstGroundEnter = true;
			ResetStunned();
		}

		yield return null;

		spatial.SetFrozenRotation(gameObject, baseRotation);
	}

	/// <summary>
	/// If turn is false, the facing is chosen from lastRotation: a yaw within 90° of baseRotation
	/// gives -1 and keeps the base facing; otherwise the critter flips. If turn is true, the facing
	/// follows the x side of LookAt, and with no target it flips. Tilt example with the defaults:
	/// target to the right and velocity.x 0 give xVelocity 45, so the tilt is 30° times the facing.
	/// At velocity.x 45 the tilt is 0. extraTilt is added after lastTilt is stored, so the shooting
	/// tilt stays out of the smoothing.
	/// </summary>
	protected Quaternion FlyRotation(bool turn = true, bool smoothTilt = true)
	{
		var rotation = Quaternion.Euler (baseRotation);
		
		float targetDirection = 1f;
		if (!turn)
		{
			// if not turning, prevent taking the long way 
			var delta = new Angle(baseRotation.y, Angle.AngleUnit.Degree);
			targetDirection = delta.Distance(lastRotation.eulerAngles.y) < 90 ? -1f : 1f;
		}
		else if (targets.LookAt != null)
		{
			targetDirection = Mathf.Sign(targets.LookAt.transform.position.x - transform.position.x);
		}
		
		if (targetDirection > 0)
			rotation *= Quaternion.Euler(0, 180, 0);
		
		// A targetPosition of Vector3.zero counts as no target, and no tilt is applied.
		if(behavior != null && behavior.targetPosition != Vector3.zero) {
			float xDistance = behavior.targetPosition.x - transform.position.x;
			
			float xVelocity = maxTiltAtVelocity*Mathf.Sign(xDistance) - rigidbody.velocity.x;
			float newTilt = Mathf.Clamp01(Mathf.Abs(xVelocity)/maxTiltAtVelocity) * maxTilt * Mathf.Sign(xDistance) * targetDirection;
			
			if (smoothTilt)
				newTilt = Mathf.SmoothDamp(lastTilt, newTilt, ref tiltVelocity, tiltSpeed);
			
			lastTilt = newTilt;

			// Adjust tilt to external factors
			newTilt += extraTilt;
			
			rotation *= Quaternion.Euler(newTilt, 0, 0);
		}
		
		return rotation;
	}
	
	#region Animations

	private float tiltVelocity;
	float onStomachTime = 0f;

	protected void Update ()
	{
		if (stunned && !wakingUp) {
			float speed = animationSpeed;
			// The wiggle pauses when the critter moves faster than animationMaxSpeed, compared
			// squared to avoid a square root. It also pauses while its up axis is within
			// animationMinAngle of world up.
			if (rigidbody.velocity.sqrMagnitude > animationMaxSpeed.Squared() || Vector3.Angle(Vector3.up, transform.up) < animationMinAngle)
				speed = 0;

			UpdateAnimation(speed);
		}
	}

	protected void SetAnimationSpeed(float newSpeed)
	{
		animationSpeed = newSpeed;
		foreach (Animation anim in animations) {
			// A speed of 0 disables every Animation. Otherwise each state runs at (legSpeed +
			// legSpeedRandom.Randomize()) times the speed.
			anim.enabled = animationSpeed > 0;

			if (anim.enabled) {
				foreach(AnimationState state in anim) {
					state.speed = (legSpeed + legSpeedRandom.Randomize ()) * animationSpeed;
				}
			}
		}
	}

	protected void UpdateAnimation(float speed)
	{
		// A speed of 0 makes delta 0, so the waves do not advance.
		float delta = Time.deltaTime * speed;

		if (head != null)
		{
			float sum = headMovement.Sum (wave => wave.Next (delta));

			// Prevent neck from stretching when bending up
			float position = headBendRange.Position(sum);
			if (position < minimumBend)
				sum = headBendRange.ValueAt(minimumBend);

			head.localEulerAngles = Vector3.right * sum;
		}

		if (body != null)
		{
			float sum = bodyMovement.Sum (wave => wave.Next (delta));
			
			// Prevent body from stretching when bending up
			float position = bodyBendRange.Position(sum);
			if (position < minimumBend)
				sum = bodyBendRange.ValueAt(minimumBend);

			body.localEulerAngles = Vector3.right * sum;
		}
	}

	protected float minimumBend;

	protected Range headBendRange;
	protected Range bodyBendRange;

	protected void AnimateBend(float duration, float amount)
	{		
		// The tween looks up the field by the string "minimumBend", so renaming that field breaks
		// the tween.
		if (duration == 0)
		{
			minimumBend =  amount;
		}
		else
		{
			Animate.To(this, duration, "minimumBend", amount).Ease(Easing.Linear);
		}
	}
	
	#endregion

	#region Behavior

	protected void FixedUpdate ()
	{
		// While the wake-up coroutine runs, it has full control of the rigidbody.
		if (wakingUp)
			return;
		
		if (stunned)
		{
			// On back?
			bool onBack = Vector3.Angle (this.coll.transform.up, Vector3.down) < 90;
			if (onBack && onBackTime < 0.0f)
			{
				onBackTime = Time.time;
			} 
			else if (!onBack && onBackTime >= 0.0f)
			{
				onBackTime = Mathf.NegativeInfinity;
			}
			if (onBack && onStomachTime >= 0.0f)
			{
				onStomachTime = Mathf.NegativeInfinity;
			} 
			else if (!onBack && onStomachTime < 0.0f)
			{
				onStomachTime = Time.time;
			}

			// Resting times
			bool isResting = Time.time - stunnedStart < stunnedMinTime;
			bool isTurning = Time.time - turnOnStomachTime < turnOnStomachInterval;
			bool isCooling = Time.time - onBackTime < turnOnStomachDelay;

			// Wake eyes
			if (!isResting && !features.IsEnabled("Eyes"))
			{
				features.PopState(FEATURE_ID, "Eyes");
				SetAnimationSpeed(1);
			}

			// Roll up
			if (!isResting && !rolledUp && rigidbody.angularVelocity.z.Abs() > 5f)
			{
				rolledUp = true;
				AnimateBend(0.2f, 1);
			}
			else if (rolledUp)
			{
				if (rigidbody.angularVelocity.z.Abs() < 1) 
				{
					rolledUp = false;
					AnimateBend(0.2f, 0);
				}
			}
			
			if (!isTurning)
			{
				// Turn from back to stomach
				if (rigidbody.angularVelocity.z.Abs() < turnOnBackMaxTorque && (Time.time-turnOnStomachTime) > turnOnBackDisableTime)
				{
					// Torque opposite to the sign of up.x turns the up axis back toward vertical.
					// It is applied only while spinning slowly and more than turnOnBackDisableTime
					// after the last nudge.
					float direction = -Mathf.Sign (coll.transform.up.x);
					rigidbody.AddTorque(Vector3.forward * direction * turnOnBackForce);
				}
			}
			
			// Sometimes nudge the critter
			if (onBack && !isResting && !isTurning && !isCooling)
			{
				if (rigidbody.angularVelocity.z.Abs() < turnOnStomachMaxTorque) 
				{					
					rigidbody.AddForce(Vector3.up * turnOnStomachForce.RandomizePositive(), ForceMode.Impulse);
					rigidbody.AddTorque(Vector3.forward * turnOnStomachTorque.Randomize(), ForceMode.Impulse);
					// Stamping the time makes isTurning true for turnOnStomachInterval, which
					// blocks the next nudge and the back torque.
					turnOnStomachTime = Time.time;
				}
			}

			// Wake up
			if (!onBack && !isResting && (Time.time-onStomachTime) > stomachActivationDelay)
			{
				if (rigidbody.angularVelocity.z.Abs() < turnOnStomachMaxTorque*2)
				{
					// wakingUp is set at once, so later FixedUpdates return early and do not start
					// a second coroutine.
					StartCoroutine(WakeUpCoroutine());
				}
			}
		}
		else
		{
			if (targets.LookAt != null)
			{
				Quaternion rot = FlyRotation(turn: true);						
				
				float angle = Quaternion.Angle(lastRotation, rot);
				// Example: at 800°/s with a 0.02 s step, maxAngle is 16°. A needed 40° turn slerps
				// by 0.4.
				float maxAngle = maxTurnSpeed * Time.deltaTime;
				
				if (angle > maxAngle)						
					rot = Quaternion.Slerp(lastRotation, rot, maxAngle/angle);
				
				lastRotation = transform.rotation = rot;

				// Adjust body tilt to interact with head
				if (body != null)
				{
					float bodyTilt = transform.localEulerAngles.x;
					float timeSinceBump = Time.time - headBumpTime;
					float bumpDuration = 0.3f;
					float bumpRecovery = 0.6f;
					float bumpMaxTilt = -15;

					// The tilt ramps linearly to -15° over 0.3 s, then back to 0 over 0.6 s. At
					// 0.15 s it is -7.5°; at 0.6 s it is (1-0.5)*-15 = -7.5°.
					if (timeSinceBump <= bumpDuration)
					{
						bodyTilt += (timeSinceBump / bumpDuration) * bumpMaxTilt;
					}
					else if (timeSinceBump < bumpDuration + bumpRecovery)
					{
						bodyTilt += (1 - (timeSinceBump - bumpDuration) / bumpRecovery) * bumpMaxTilt;
					}

					body.localEulerAngles = Vector3.right * bodyTilt;
				}
			}
		}
	}

	float stunnedStart;
	uint shootCoroutineId;

	IEnumerator ShootCoroutine(WightActionContext context) {

		// Each new shot increments the id. Older coroutines see the mismatch in waitCondition and
		// stop, so only the newest shot drives extraTilt.
		uint myId = ++shootCoroutineId;
		isShooting = true;

		yield return null; // wait a frame so shoot task can get set

		float loadTime = (context.Action as ShootNewAction).timeToAction;

		float factor = 1f;
		// Reverses the tilt direction when the beak hangs under the Head bone.
		if (bones.GetBone (WightBone.Beak).parent.name == "Head") {
			factor = -1f;
		}

		bool tweenOver = false;
		// With a loadTime of 1 s: 0.9 s to tilt by +20, then 0.1 s to -40, then 1 s back to 0,
		// unless another extraTilt tween already exists.
		Animate.To(this, loadTime*0.9f, "extraTilt", 20*factor)
			.Overwrite(TweenOverwrite.ConcurrentAll)
			.OnComplete((object sender, TweenEventArgs args) => {
				tweenOver = true;
			});
		Func<bool> waitCondition = () => (tweenOver || myId != shootCoroutineId);
		yield return Wait.Until(this, waitCondition);
		if (myId != shootCoroutineId) yield break;

		tweenOver = false;
		Animate.To(this, loadTime*0.1f, "extraTilt", -40*factor)
			.Overwrite(TweenOverwrite.ConcurrentAll)
			.OnComplete((object sender, TweenEventArgs args) => {
				tweenOver = true;
			});
		yield return Wait.Until(this, waitCondition);
		if (myId != shootCoroutineId) yield break;

		if (!Animate.Has(this, "extraTilt"))
			Animate.To(this, loadTime*1, "extraTilt", 0).Ease(Easing.QuadraticOut);

		isShooting = false;
	}

	IEnumerator WakeUpCoroutine()
	{
		wakingUp = true;

		// Freezes z rotation so the critter stays upright while it is lifted. AbortWakeUp clears
		// this flag.
		rigidbody.constraints |= RigidbodyConstraints.FreezeRotationZ;
		
		SetAnimationSpeed(1f);
		rigidbody.AddForce(Vector3.up * 15, ForceMode.Impulse);
		yield return new WaitForSeconds(0.1f);
		
		if (!wakingUp)
			yield break;
		
		// Tween to initial state
		var rotation = FlyRotation(false, true);
		// Tweens the whole rotation toward the facing without turning, and sets the body's local x
		// angle to match.
		Animate.On(null).Automate(TweenSlerp.Automatic(), true).Ease(Easing.QuadraticOut)
			.Timing(TweenTiming.Delayed)
			.To(transform, 0.5f, "rotation", rotation)
			.To(body, 0.5f, "localRotation", Quaternion.Euler(rotation.eulerAngles.x, 0, 0));
		
		
		// Calculate a random offset so that paired wake ups don't look identical
		float offset = (Mathf.PI * 2).RandomizePositive();
		
		// Some ugly force to make the critter look like waking up
		float startTime = Time.time;
		while (Time.time < startTime + 0.5f)
		{
			rigidbody.AddForce(Vector3.right * 50 * Mathf.Sin((Time.time - startTime)*5 + offset));
			rigidbody.AddForce(Vector3.up * (70 + 50 * Mathf.Sin((Time.time - startTime)*12) + offset));
			yield return new WaitForFixedUpdate();
			
			if (!wakingUp)
				yield break;
		}
		
		// Reopens the eyes, hands control back to FixedUpdate and seeds lastRotation, so capped
		// turning starts from the pose after waking.
		features.PopState (FEATURE_ID, "Eyes");
		wakingUp = false;
		lastRotation = transform.rotation;

		Core.ExecuteAction ("State:Active");
	}

	void AbortWakeUp()
	{
		// Does this only during a wake-up: unfreezes z rotation and jumps the rotation tweens to
		// their end.
		if (wakingUp)
		{
			rigidbody.constraints &= ~RigidbodyConstraints.FreezeRotationZ;
			Animate.Finish(transform);
			Animate.Finish(body);
		}

		wakingUp = false;
	}

	#endregion
}
