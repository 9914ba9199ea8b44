/*
 * Steers the head each LateUpdate in two layers: random head states (idle, shakes, leaning, burp)
 * rotate an inner child transform, while this transform turns toward the look-at target or toward
 * a fallback point relative to the Core, within pitch and yaw limits. Turning speed is scaled by
 * lookAtSpeedFactor, which penalty coroutines lower briefly when the target appears, is lost or
 * changes, and then tween back to 1. Feature and target events switch look-at, the awake state,
 * the collision layer and the fallback direction, and AwakeHead and SleepHead start and stop child
 * animations.
 */
using System;
using Bellafen.Tweener;
using Bellafen.Tweener.Plugins;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EventArgs = System.EventArgs;

/// <summary>
/// The head component is used to control the moving parts of the Wight's head and eyes:
/// * Apply looking at point
/// * Apply random head transition
/// </summary>
public class HeadComponent : WightComponent
{
    /// <summary>
    /// States the head can randomly switch between.
    /// </summary>
	public enum HeadState: int
    {
	    /// <summary>
	    /// Each value is a single bit, so headStates can hold any combination as a mask.
	    /// </summary>
	    Idle = 0x01,
	    ShakingNoNo = 0x02,
	    ShakingWater = 0x04,
	    Leaning = 0x08,
	    Burp = 0x10
    }

	public HeadComponent()
	{
		// Casting -1 sets every bit, so by default all head states are enabled.
		headStates = (HeadState)(-1);
	}

    /// <summary>
    /// Determines whether the head should be determining its own rotation.
    /// It can be disabled by attached events for custom head behaviour.
    /// </summary>
    public bool enableLookat = true;
    /// <summary>
    /// When false, LateUpdate skips UpdateStates and the inner transform keeps its last state
    /// rotation.
    /// </summary>
    public bool enableStates = true;

    [EnumMask]
    public HeadComponent.HeadState headStates = 0;
    public bool HeadAwake { get; set; }
    protected override void Awake()
    {
        base.Awake();

		// Saved so that enabling HeadCollisions can restore the layer after it was moved to layer
		// 16.
		originalLayer = gameObject.layer;
		animations = GetComponentsInChildren<Animation>();

		// Store base rotation
        lookAtBaseRotation = transform.localRotation;

		// Find inner transform
        foreach (Transform child in transform) {
            // Only the first child is used; state rotations go on it, so they stack with the
            // look-at rotation on this transform.
            statesTransform = child;
            break;
        }
        
		// Collect head states
        if (allHeadStates == null) {
            // Static and filled once; all instances share it as the pool UpdateStates draws random
            // states from.
            allHeadStates = (HeadState[])Enum.GetValues(typeof(HeadState));
        }
    }

    /// <summary>
    /// The look at point in space where the head should look when there's no target
    /// </summary>
    protected Vector3 noTargetPoint = new Vector3(0, 1, 5);
    protected GameObject target;

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);
        events.Consume<TargetChangedEventArgs>("TARGET_CHANGED", OnTragetChanged, register);
        events.Consume<FeatureEventArgs>("FEATURE_STATE_CHANGED", OnFeatureChange, register);
    }

    protected void OnTragetChanged(object sender, TargetChangedEventArgs args)
    {
        if (args.Type == TargetHelper.TargetType.LookAt) {
            // The target is stored even while look-at is disabled, so it is in place when LookAt
            // is enabled again.
            target = args.NewTarget;
			if (enableLookat) {
				// Null to non-null applies the found penalty and non-null to null applies the lost
				// penalty; anything else, including one target swapped for another, applies the
				// changed penalty.
				if (args.OldTarget == null && args.NewTarget != null) {
					ApplyPenalty(targetFoundPenalty);
				} else if (args.OldTarget != null && args.NewTarget == null) {
					ApplyPenalty(targetLostPenalty);
				} else {
					ApplyPenalty(targetChangedPenalty);
				}
			}
        }
    }
    
    protected void OnFeatureChange(object sender, FeatureEventArgs args)
    {
        if (args.Feature.EqualsIgnoreCase("Awake") || args.Feature.EqualsIgnoreCase("Head")) {
            // Both features must be on, and a change to either calls AwakeHead or SleepHead only
            // when the result differs from HeadAwake.
            bool shouldAwake = features.IsEnabled("Awake") && features.IsEnabled("Head");
            if (shouldAwake && !HeadAwake) {
                AwakeHead();
            } else if (!shouldAwake && HeadAwake) {
                SleepHead(true);
            }
        } else if (args.Feature.EqualsIgnoreCase("HeadCollisions")) {
            if (args.IsEnabled) {
                gameObject.layer = originalLayer;
            } else {
                gameObject.layer = 16;
            }
        } else if (args.Feature.EqualsIgnoreCase("LookAt")) {
            enableLookat = args.IsEnabled;
            if (enableLookat) {
                ApplyPenalty(targetFoundPenalty);
            }
        } else if (args.Feature.EqualsIgnoreCase("LookAtNoTargetForward")) {
			if (args.IsEnabled) {
				// When enabled, the fallback point is in Core local space and is forced in front
				// of the Core (positive z).
				noTargetWorldSpace = false;
				noTargetPoint.z = Math.Abs(noTargetPoint.z);
			} else {
				var factor = 0.0f;
				if (args.Argument != null && args.Argument is float) {
					factor = (float)args.Argument;
				}
				// With no float argument or a zero factor, the point flips behind the Core
				// (negative z) in local space; a nonzero factor switches to world-axis mode, and
				// its sign chooses the side.
				if (factor == 0) {
					noTargetWorldSpace = false;
					noTargetPoint.z = Mathf.Abs(noTargetPoint.z) * (args.IsEnabled ? 1f : -1f);
				} else {
					noTargetWorldSpace = true;
					noTargetPoint.z = Mathf.Abs(noTargetPoint.z) * Mathf.Sign(factor);
					ApplyPenalty(targetChangedPenalty);
				}
			}
        }
    }

    protected override void OnComponentEnable()
    {
        base.OnComponentEnable();

        AwakeHead();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // This is skipped before initialization; otherwise the head snaps back to its base
        // rotation without a tween.
        if (IsInitialized)
            SleepHead(false);
    }
    
    protected void AwakeHead()
    {
        HeadAwake = true;

        // Stop running tweens on the head and ease into looking
        Animate.Stop(transform, null);
        // This lowers the turn speed, so the head eases into tracking after waking.
        ApplyPenalty(targetFoundPenalty);

        // Play animations
        if (animations != null) {
            foreach (var anim in animations) {
                if (anim != null) {
                    foreach (AnimationState state in anim) {
                        // A random speed between 0.9 and 1.1 and a random start time desynchronize
                        // the animations.
                        state.speed = UnityEngine.Random.Range(0.9f, 1.1f);
                        state.time = UnityEngine.Random.value * state.length;
                    }
                    anim.Play();
                }
            }
        }
    }

    protected void SleepHead(bool animate = true)
    {
        HeadAwake = false;

        // Reset look at
        ResetLookAt(animate);

        // Stop animations
        if (animations != null) {
            foreach (var anim in animations) {
                if (anim != null) {
                    anim.Stop();
                }
            }
        }
    }

	/// <summary>
	/// When true, LookAtTarget places the fallback point along world axes around the Core instead
	/// of transforming it by the Core's rotation.
	/// </summary>
	protected bool noTargetWorldSpace;

    public bool doLeftRightRotation;
    /// <summary>
    /// Recomputed every LateUpdate, but only copied into noTargetPoint.x when doLeftRightRotation
    /// is set.
    /// </summary>
    protected float leftRightRotation;
    public float leftRightFrequency = 3;
    public float leftRightAmount = 3;
    public float leftRightTimeOffset;

    [Serializable]
    public struct LookatPenalty
	{
		/// <summary>
		/// This constructor leaves outDuration at 0, so the factor jumps back to 1 after duration
		/// instead of tweening.
		/// </summary>
		public LookatPenalty(float duration, float value)
		{
			this.duration = duration;
			this.value = value;
			this.outDuration = 0;
			this.outEasing = Easing.QuadraticInOut;
		}
        public float value;
        public float duration;
        public float outDuration;
        public EasingMethod outEasing;
    }

    protected Quaternion lookAtBaseRotation;

	protected Angle lookAtHorizMax = new Angle(120, Angle.AngleUnit.Degree);
	protected Angle lookAtUpMax = new Angle(75, Angle.AngleUnit.Degree);
	protected Angle lookAtDownMax = new Angle(45, Angle.AngleUnit.Degree);
    /// <summary>
    /// Degrees per second at speed factor 1; a penalty value of 0.03 lowers it to 15 degrees per
    /// second.
    /// </summary>
    protected float lookAtSpeed = 500.0f;

    protected float lookAtSpeedFactor = 1.0f;
    
    protected Vector3 targetOffset = new Vector3(0f, 0f, -0.1f);

    /// <summary>
    /// duration equals outDuration, so there is no hold time: the factor drops to 0.03 and
    /// immediately tweens back over 0.3 s.
    /// </summary>
    protected LookatPenalty targetChangedPenalty = new LookatPenalty() {
        duration = 0.3f,
        value = 0.03f,
        outDuration = 0.3f,
		outEasing = Easing.CubicOut
    };
    
    /// <summary>
    /// Holds the factor at 0.1 for 0.5 s (duration minus outDuration), then tweens it linearly back
    /// to 1 over 0.5 s; its duration also sets the ResetLookAt tween length.
    /// </summary>
    protected LookatPenalty targetLostPenalty = new LookatPenalty() {
        duration = 1f,
        value = 0.1f,
        outDuration = 0.5f,
		outEasing = Easing.Linear
    };

    protected LookatPenalty targetFoundPenalty = new LookatPenalty() {
        duration = 0.6f,
        value = 0.03f,
        outDuration = 0.6f,
		outEasing = Easing.CubicOut
    };

    protected float penaltyMaxAngle = 180.0f;

    /// <summary>
    /// Incremented by each penalty coroutine and by StopPenalty; a coroutine whose stored id no
    /// longer matches ends after its wait.
    /// </summary>
    protected uint penaltyCoroutineId;

    protected Transform statesTransform;
    public static HeadState[] allHeadStates;
    /// <summary>
    /// For each state, the minimum and maximum seconds passed to Random.Range when that state is
    /// chosen.
    /// </summary>
    protected Dictionary<HeadState, float[]> stateDurations = new Dictionary<HeadState, float[]> {
        { HeadState.Idle, new float[]{ 1.5f, 4.3f} },
        { HeadState.ShakingNoNo, new float[]{ 1.5f, 1.5f} },
        { HeadState.ShakingWater, new float[]{ 1.5f, 1.5f} },
        { HeadState.Leaning, new float[]{ 1.5f, 1.5f} },
        { HeadState.Burp, new float[] { 3, 3 } }
    };

	protected int originalLayer;

    protected HeadState currentHeadState = HeadState.Idle;
    protected Vector3 stateRotation = new Vector3();
    /// <summary>
    /// The per-axis amplitude in degrees of the state oscillation; it ramps up while a state is
    /// active and decays by 0.9 per frame otherwise.
    /// </summary>
    protected Vector3 stateRotationW = new Vector3();
    protected float nextStateChange = 0;
    protected Animation[] animations;

	/// <summary>
	/// Scaled by the yaw value and subtracted from the Euler angles: per degree of yaw, 0.05, 0.1
	/// and 0.3 degrees come off x, y and z, so a yaw of 100 removes 30 degrees of roll.
	/// </summary>
	protected Vector3 turnAroundCorrection = new Vector3(0.05f, 0.1f, 0.3f);

    [Helper]
    protected PickupHelper pickup;

    [Helper]
    protected FeatureHelper features;

    public void TriggerState(HeadState state, float duration)
    {
        // Forces a state for the given time, even one that is not in headStates; when it expires,
        // UpdateStates switches to Idle if Idle is enabled.
        currentHeadState = state;
        nextStateChange = Time.time + duration;
    }

    protected void UpdateStates()
    {
        // An empty mask freezes the inner transform at its current rotation.
        if (headStates == 0)
            return;

        if (Time.time >= nextStateChange) {
			// A non-idle state is always followed by Idle when Idle is allowed, so active states
			// alternate with rests.
			if (currentHeadState != HeadState.Idle && (headStates & HeadState.Idle) > 0) {
				currentHeadState = HeadState.Idle;
			} else {
				currentHeadState = 0;
				// Try to find a random state that's enabled,
				// break after 100 tries if none can be found
				for (int i=0;i<100;i++) {
					HeadState random = allHeadStates[UnityEngine.Random.Range(0, allHeadStates.Length)];
					if ((headStates & random) > 0) {
						currentHeadState = random;
						break;
					}
				}
				// Make sure we have a state
				if (currentHeadState == 0)
					currentHeadState = HeadState.Idle;
			}
            float[] durs = stateDurations[currentHeadState];
            // Example: choosing Idle schedules the next change between 1.5 and 4.3 s later.
            nextStateChange = Time.time + UnityEngine.Random.Range(durs[0], durs[1]);
        }

        if (currentHeadState == HeadState.Idle) {
            // Each frame multiplies by 0.9, so after 30 frames about 4% of the leftover rotation
            // remains.
            stateRotation *= 0.9f;
            stateRotationW *= 0.9f;
        } else if (currentHeadState == HeadState.ShakingNoNo) {
            stateRotation.x *= 0.9f;
            // The amplitude grows by 60 degrees per second up to about 90 and is divided by π, so
            // the shake peaks near 29 degrees; t/0.08 gives a period of about 0.5 s.
            stateRotation.y = Mathf.Sin(Time.time / 0.08f) / Mathf.PI * stateRotationW.y;
            stateRotation.z *= 0.9f;
            stateRotationW.x *= 0.9f;
            if (stateRotationW.y <= 90) {
                stateRotationW.y += 60 * Time.deltaTime;
            }
            stateRotationW.z *= 0.9f;
        } else if (currentHeadState == HeadState.ShakingWater) {
            stateRotation.x *= 0.9f;
            stateRotation.y *= 0.9f;
            // Same pattern around z, with a faster period of about 0.19 s.
            stateRotation.z = Mathf.Sin(Time.time / 0.03f) / Mathf.PI * stateRotationW.z;
            stateRotationW.x *= 0.9f;
            stateRotationW.y *= 0.9f;
            if (stateRotationW.z <= 90) {
                stateRotationW.z += 60 * Time.deltaTime;
            }
        } else if (currentHeadState == HeadState.Leaning) {
            stateRotation.x *= 0.9f;
            stateRotation.y *= 0.9f;
            // A slow sway around z with a period of about 1.9 s and an amplitude of up to about
            // 100/π degrees.
            stateRotation.z = Mathf.Sin(Time.time / 0.3f) / Mathf.PI * stateRotationW.z;
            stateRotationW.x *= 0.9f;
            stateRotationW.y *= 0.9f;
            if (stateRotationW.z <= 100) {
                stateRotationW.z += 60 * Time.deltaTime;
            }
        } else if (currentHeadState == HeadState.Burp) {
            // The x tilt oscillates around a bias of a third of its amplitude, so the head tips
            // more one way than the other.
            stateRotation.x = Mathf.Sin(Time.time / 0.3f) / Mathf.PI * stateRotationW.x + stateRotationW.x / 3;
            stateRotation.y *= 0.9f;
            stateRotation.z *= 0.9f;
            if (stateRotationW.x <= 60) {
                stateRotationW.x += 60 * Time.deltaTime;
            }
            stateRotationW.y *= 0.9f;
            stateRotationW.z *= 0.9f;
        }

        statesTransform.localEulerAngles = stateRotation;
    }

    protected void LateUpdate()
    {
        if (!IsInitialized || !HeadAwake)
            return;

        if (statesTransform != null && enableStates)
            UpdateStates();

        LookAtTarget();

        // The peak is leftRightAmount/π (about 0.95 with 3), and the period is 2π times
        // leftRightFrequency seconds, about 18.8 s with 3.
        leftRightRotation =
            (Mathf.Sin((Time.timeSinceLevelLoad + leftRightTimeOffset) / leftRightFrequency) / Mathf.PI * leftRightAmount);

        if (doLeftRightRotation) {
            // Written after LookAtTarget has run, so the new offset takes effect on the next
            // frame.
            noTargetPoint.x = leftRightRotation;
        }
    }

    protected void LookAtTarget()
    {
		Vector3 worldLookAtTarget;
		// Fallback order: the live target while look-at is enabled, then a world-axis offset, then
		// a point in Core local space.
		if (enableLookat && target != null) {
			worldLookAtTarget = target.transform.position;
        } else if (noTargetWorldSpace) {
			// Swaps x and z and scales per axis by the Core's local scale, so noTargetPoint.z
			// places the point along world x, and its sign sets the side.
			worldLookAtTarget = Core.transform.position + new Vector3(noTargetPoint.z, noTargetPoint.y, noTargetPoint.x).Multiply(Core.transform.localScale);
		} else {
			worldLookAtTarget = Core.transform.TransformPoint(noTargetPoint);
		}

		// The head's current rotation relative to the Core, used below to detect turns across the
		// back.
		var localRotation = Quaternion.Inverse(Core.transform.rotation) * transform.rotation;

        var lookAt = Quaternion.LookRotation(
		    Core.transform.InverseTransformPoint(worldLookAtTarget + targetOffset),
		    Core.transform.InverseTransformDirection(Vector3.up)
        );
        
        Debug.DrawLine(Core.transform.position, worldLookAtTarget, Color.grey);

        // Limit look at rotation
        var euler = Vector3.zero;
        
        // Limit up/down angle
        var angle = new Angle(lookAt.eulerAngles.x, Angle.AngleUnit.Degree);
        // Pitch within the up or down limit is kept as it is; otherwise it is replaced by the
        // clamped signed value.
        if ((angle > 0 && angle.Distance(0) < lookAtDownMax.Degrees) ||
            (angle < 0 && angle.Distance(0) < lookAtUpMax.Degrees)) {
            euler.x = lookAt.eulerAngles.x;
        } else {
            euler.x = -Mathf.Clamp(angle.Difference(0), -lookAtDownMax.Degrees, lookAtUpMax.Degrees);
        }
        
        // Limit left/right angle
        var angleB = new Angle(lookAt.eulerAngles.y, Angle.AngleUnit.Degree);
        if (angleB.Distance(0) < lookAtHorizMax.Degrees) {
            euler.y = lookAt.eulerAngles.y;

        } else {
            euler.y = -Mathf.Clamp(angleB.Difference(0), -lookAtHorizMax.Degrees, lookAtHorizMax.Degrees);
        }

		// Don't swing the head across the back when the goal is on the other side
		var currentRotation = new Angle(localRotation.eulerAngles.y, Angle.AngleUnit.Degree).Difference(0);
		var goal = new Angle(euler.y, Angle.AngleUnit.Degree).Difference(0);

		var goalAngle = new Angle(euler.y, Angle.AngleUnit.Degree); //target

		var newAngle = goalAngle.Difference(localRotation.eulerAngles.y);  //how much distance between head rotation and target
		// If head and goal are on opposite sides, more than 90 degrees apart, and the head is
		// turned more than 20 degrees, the goal yaw becomes 0, so the head passes through the
		// front instead of swinging behind.
		if (Math.Sign(currentRotation) != Math.Sign(goal) &&
			Mathf.Abs(newAngle) > 90 && Math.Abs(currentRotation) > 20) {
			euler.y = 0;
		}
		
		euler.z = lookAt.eulerAngles.z;

        euler -= turnAroundCorrection * new Angle(euler.y, Angle.AngleUnit.Degree).Difference(0);

        lookAt = Quaternion.Euler(euler);
		
        // Convert the calculated local rotation to world space
        lookAt = Core.transform.rotation * lookAt;
		

        var diffAngle = Quaternion.Angle(transform.rotation, lookAt);
        if (diffAngle > penaltyMaxAngle && lookAtSpeedFactor < 1) {
            StopPenalty();
        }

        // Limits turning to lookAtSpeed times the penalty factor in degrees per second, and Slerp
        // by rotStep/diffAngle moves exactly that far; at 500 and 60 fps that is about 8.3 degrees
        // per frame.
        var rotStep = lookAtSpeed * lookAtSpeedFactor * Time.deltaTime;
        if (diffAngle > rotStep) {
            lookAt = Quaternion.Slerp(transform.rotation, lookAt, rotStep / diffAngle);
        }

        transform.rotation = lookAt;
    }

    public void ApplyPenalty(LookatPenalty penalty)
    {
        // The coroutine runs on the Core, which must be active in the hierarchy; a zero duration
        // does nothing.
        if (penalty.duration > 0 && Core.gameObject.activeInHierarchy) {
            Core.StartCoroutine(ApplyPenaltyCoroutine(penalty));
        }
    }

    public void StopPenalty()
    {
        // Invalidates any waiting penalty coroutine before the tween is stopped and the factor is
        // reset.
        penaltyCoroutineId++;
        Animate.Stop(this, "lookAtSpeedFactor");
        lookAtSpeedFactor = 1.0f;
    }

    protected IEnumerator ApplyPenaltyCoroutine(LookatPenalty penalty)
    {
        // Store id to stop old coroutine when new one was started
        var myId = ++penaltyCoroutineId;

        // Kill possible running tween
        Animate.Stop(this, "lookAtSpeedFactor");
		lookAtSpeedFactor = penalty.value;

        // If there is a stay time, wait that time
        var stayDuration = penalty.duration - penalty.outDuration;
        if (stayDuration > 0) {
            yield return new WaitForSeconds(stayDuration);

            if (myId != penaltyCoroutineId) {
                yield break;
            }
        }
        
        // Animate back to normal
        if (penalty.outDuration > 0) {
			// Eases the factor back to 1 over outDuration using the penalty's easing.
			Animate.To(this, penalty.outDuration, "lookAtSpeedFactor", 1.0f).Overwrite().Ease(penalty.outEasing);
        } else {
            lookAtSpeedFactor = 1.0f;
        }
    }

    protected void ResetLookAt(bool animate = true)
    {
        // Stop other interpolations on rotation
        StopPenalty();
        // Stops any running localRotation tween so that it does not fight the reset.
        Animate.Stop(transform, "localRotation");

        if (animate && targetLostPenalty.duration > 0) {
            Animate.On(transform)
                .Over(targetLostPenalty.duration)
                .To("localRotation", lookAtBaseRotation, TweenSlerp.Use());
        } else {
            transform.localRotation = lookAtBaseRotation;
        }
    }
}
