/*
 * Each LateUpdate moves a camera rig toward a target object with per-axis SmoothDamp. The aim
 * point is first shifted by a height offset, by a lookahead fed through CAMERA_LOOKAHEAD bus
 * events, and by a weighted pull toward secondaries registered through CAMERA_TARGET events. Named
 * motion locks then pin the aim point or slow an axis. Lookahead and height values have live
 * copies that Tween and Reset animate by property name. While follow is disabled, the rig coasts
 * on its last measured velocity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Bellafen.Tweener;
using Bellafen.Tweener.Core;
using Bellafen.Tweener.Plugins;

using Axis = VectorAxis;

[RequireComponent(typeof(CameraFraming))]
public class FollowCamera : MonoBehaviour
{
    /// <summary>
    /// These strings are the keys for SetCurrentValue, CurrentValue and DefaultValue, and they are
    /// also field paths handed to the tween library, so each one must match the field it names. The
    /// .x and .y forms address one component of a Vector2 field.
    /// </summary>
    public const string HEIGHT_OFFSET   = "currentHeightOffset";
    public const string MAX_LOOKAHEAD_X = "currentMaxLookahead.x";
    public const string MAX_LOOKAHEAD_Y = "currentMaxLookahead.y";
    public const string LOOKAHEAD_SPEED_X = "currentLookaheadSpeed.x";
    public const string LOOKAHEAD_SPEED_Y = "currentLookaheadSpeed.y";

    private static FollowCamera _main;

    /// <summary>
    /// Looks first at the parent of Camera.main's transform, then searches the scene, and caches
    /// the result. LazyMain returns only that cache and stays null until Main has found a camera.
    /// </summary>
    public static FollowCamera Main {
        get {
            if (_main == null) {
                if (Camera.main != null) {
                    _main = Camera.main.transform.parent.GetComponent<FollowCamera>();
                }
                if (_main == null) {
                    _main = FindObjectOfType(typeof(FollowCamera)) as FollowCamera;
                }
            }
            return _main;
        }
    }

    public static FollowCamera LazyMain {
        get {
            return _main;
        }
    }

    public GameObject OverrideTarget { get; set; }

    /// <summary>
    /// These are inspector defaults. The current* fields hold the live values that tweens change,
    /// and the last* fields let LateUpdate detect when a default is edited at runtime.
    /// </summary>
    public float heightOffset       = -1;
    public Vector3 damping          = new Vector3(2.5f, 2.5f, 2.5f);
    public Vector2 maxLookahead     = new Vector2(10, 10);
    public Vector2 lookaheadSpeed   = new Vector2(10, 10);
    public Vector2 lookaheadResetSpeed   = new Vector2(6, 6);
    public bool enableFollow        = true;

    public Range secondaryDistance          = new Range(10, 40);
    protected Vector2 targetOffsetFactor    = new Vector2(1, 0);
    protected float maxSlowdownVelocity     = 10;

    protected Vector3 targetPosition;

    public float currentHeightOffset;
    protected float lastHeightOffset;

    protected Vector3 currentDamping;
    protected Vector3 lastDamping;

    protected Vector2 currentMaxLookahead;
    protected Vector2 lastMaxLookahead;
    
    protected Vector2 currentLookaheadSpeed;
    protected Vector2 lastLookaheadSpeed;

    protected List<MotionLock> locks = new List<MotionLock>();
    protected Vector3 motionFactors = Vector3.one;

    protected Vector3 smoothDampVelocity;
    private Vector3 lastPos;
    private Vector3 velocity;

    protected List<Transform> secondaries = new List<Transform>();

    /// <summary>
    /// Set by lookahead events and cleared after each lookahead update, so a push lasts only while
    /// events keep arriving every frame.
    /// </summary>
    protected Vector3 triggerLookahead;
    protected Vector3 lookahead;
    protected Vector3 lockFactors;

    public struct MotionLock {
        public string identifier;
        public Axis axis;
        public float position;
        public float fadeOffset;

        public bool IsDefined {
            get {
                return axis != Axis.none;
            }
        }

        /// <summary>
        /// A zero fadeOffset is a hard lock that pins the axis. Otherwise the direction is the
        /// opposite sign of fadeOffset, so a fadeOffset of 5 gives -1.
        /// </summary>
        public int LockDirection {
            get {
                if (fadeOffset == 0) return 0;
                return System.Math.Sign(-this.fadeOffset);
            }
        }

        public override string ToString() {
            return string.Format("[MotionLock {3}: On {0} at {1} with {2} fade]", axis, position, fadeOffset, identifier);
        }
    }
    
    private Camera[] _cameras;
    public Camera[] Cameras {
        get {
            if (_cameras == null) {
                _cameras = GetComponentsInChildren<Camera>();
            }
            return _cameras;
        }
    }

    private CameraFraming _frame;
    public CameraFraming Frame {
        get {
            if (_frame == null) {
                _frame = GetComponent<CameraFraming>();
            }
            return _frame;
        }
    }

    public GameObject Target {
        get {
            return OverrideTarget != null ? OverrideTarget : Reference.CameraTarget;
        }
    }

    /// <summary>
    /// Names other than the five constants are ignored here. CurrentValue and DefaultValue return
    /// NaN for them, and Tween and Reset pass that NaN on.
    /// </summary>
    public void SetCurrentValue(string property, float value)
    {
        if (property == HEIGHT_OFFSET) {
            currentHeightOffset = value;
        } else if (property == MAX_LOOKAHEAD_X) {
            currentMaxLookahead.x = value;
        } else if (property == MAX_LOOKAHEAD_Y) {
            currentMaxLookahead.y = value;
        } else if (property == LOOKAHEAD_SPEED_X) {
            currentLookaheadSpeed.x = value;
        } else if (property == LOOKAHEAD_SPEED_Y) {
            currentLookaheadSpeed.y = value;
        }
    }

    public float CurrentValue(string property)
    {
        if (property == HEIGHT_OFFSET) {
            return currentHeightOffset;
        } else if (property == MAX_LOOKAHEAD_X) {
            return currentMaxLookahead.x;
        } else if (property == MAX_LOOKAHEAD_Y) {
            return currentMaxLookahead.y;
        } else if (property == LOOKAHEAD_SPEED_X) {
            return currentLookaheadSpeed.x;
        } else if (property == LOOKAHEAD_SPEED_Y) {
            return currentLookaheadSpeed.y;
        } else {
            return float.NaN;
        }
    }
    
    public float DefaultValue(string property)
    {
        if (property == HEIGHT_OFFSET) {
            return heightOffset;
        } else if (property == MAX_LOOKAHEAD_X) {
            return maxLookahead.x;
        } else if (property == MAX_LOOKAHEAD_Y) {
            return maxLookahead.y;
        } else if (property == LOOKAHEAD_SPEED_X) {
            return lookaheadSpeed.x;
        } else if (property == LOOKAHEAD_SPEED_Y) {
            return lookaheadSpeed.y;
        } else {
            return float.NaN;
        }
    }
    
    protected void OnEnable()
    {
        UpdateConsumers(true);

        // Live values restart from the inspector defaults, which discards any earlier tween
        // results.
        lastHeightOffset = currentHeightOffset = heightOffset;
        lastDamping = currentDamping = damping;
        currentMaxLookahead = lastMaxLookahead = maxLookahead;
        currentLookaheadSpeed = lastLookaheadSpeed = lookaheadSpeed;
        
        Vector3 newPos = transform.position;
        // Only x and y snap, to Reference.CameraTarget plus the height offset; OverrideTarget is
        // not consulted here.
        if(Reference.CameraTarget) {
            newPos.x = Reference.CameraTarget.transform.position.x;
            newPos.y = Reference.CameraTarget.transform.position.y + currentHeightOffset;
        }
        transform.position = newPos;
        transform.rotation = Quaternion.identity;
        
        JumpToLock();
    }
    
    protected void OnDisable()
    {
        UpdateConsumers(false);
    }

    protected void UpdateConsumers(bool register)
    {
        // One call subscribes or unsubscribes depending on register, which keeps OnEnable and
        // OnDisable symmetric.
        GlobalEvents.Bus.Consume<CameraTargetEventArgs>("CAMERA_TARGET", OnCameraTarget, register);
        GlobalEvents.Bus.Consume<CameraLookaheadEventArgs>("CAMERA_LOOKAHEAD", OnCameraLookahead, register);
    }
    
    protected void LateUpdate()
    {
        // A paused frame would divide by zero in the velocity measurement below.
        if (Time.deltaTime == 0) {
            return;
        }

        GameObject target = Target;
        if (target == null || !target.activeInHierarchy) {
            return;
        }

        // Force direction if disabled follow
        if (!enableFollow) {

            // The last measured velocity is capped and then decays per axis by exp(-damping * dt);
            // with damping 2.5 and dt 0.02, each frame keeps about 95% of it. smoothDampVelocity
            // is cleared so SmoothDamp restarts from rest when follow resumes.
            if (velocity.sqrMagnitude > maxSlowdownVelocity * maxSlowdownVelocity) {
                velocity = velocity.normalized * maxSlowdownVelocity;
            }

            transform.position += velocity * Time.deltaTime;

            velocity.x *= Mathf.Exp(-damping.x * Time.deltaTime);
            velocity.y *= Mathf.Exp(-damping.y * Time.deltaTime);
            velocity.z *= Mathf.Exp(-damping.z * Time.deltaTime);

            smoothDampVelocity = Vector3.zero;
            return;
        }

        velocity = (transform.position - lastPos) / Time.deltaTime;
        lastPos = transform.position;
        
        // Update current variables
        if (lastHeightOffset != heightOffset) {
            // Editing a default at runtime stops any tween on the matching live value and snaps
            // that value to the new default.
            Animate.Stop(this, HEIGHT_OFFSET);
            lastHeightOffset = currentHeightOffset = heightOffset;
        }
        if (lastDamping != damping) {
            Animate.Stop(this, "currentDamping");
            lastDamping = currentDamping = damping;
        }
        if (lastMaxLookahead != maxLookahead) {
            Animate.Stop(this, "currentMaxLookahead");
            currentMaxLookahead = lastMaxLookahead = maxLookahead;
        }
        if (lastLookaheadSpeed != lookaheadSpeed) {
            Animate.Stop(this, "currentLookaheadSpeed");
            currentLookaheadSpeed = lastLookaheadSpeed = lookaheadSpeed;
        }
        
        // Update lookahead
        if (triggerLookahead.x != 0) {
            // Update towards max lookahead
            lookahead.x = lookahead.x.Gravitate(currentMaxLookahead.x * Mathf.Sign(triggerLookahead.x), currentLookaheadSpeed.x * Mathf.Abs(triggerLookahead.x));
        } else {
            // Reset to no lookahead
            lookahead.x = lookahead.x.Gravitate(0, lookaheadResetSpeed.x);
        }
        // The aim leads by up to currentMaxLookahead in the trigger's direction, at a speed scaled
        // by the trigger's magnitude. When no trigger arrived this frame, it eases back to zero at
        // lookaheadResetSpeed.
        if (triggerLookahead.y != 0) {
            // Update towards max lookahead
            lookahead.y = lookahead.y.Gravitate(currentMaxLookahead.y * Mathf.Sign(triggerLookahead.y), currentLookaheadSpeed.y * Mathf.Abs(triggerLookahead.y));
        } else {
            // Reset to no lookahead
            lookahead.y = lookahead.y.Gravitate(0, lookaheadResetSpeed.y);
        }

        // Clear trigger lookahead
        triggerLookahead = Vector3.zero;

        // Setup target position
        targetPosition = target.transform.position;
        
        // Update secondary camera target
        if (secondaries.Count > 0) {
            // Each secondary's offset from the target, scaled by targetOffsetFactor, is weighted
            // by 1 minus its secondaryDistance.PositionClamped value.
            Vector3 secondaryTarget = Vector3.zero;
            float totalFactor = 0;
            
            foreach (Transform t in secondaries) {
                Vector3 secondaryOffset = t.position - targetPosition;
                secondaryOffset = secondaryOffset.Multiply(targetOffsetFactor);
                float factor = 1 - secondaryDistance.PositionClamped(secondaryOffset.magnitude);
                secondaryTarget += secondaryOffset * factor;
                totalFactor += factor;
            }
            
            // If every weight is zero nothing shifts, which also avoids a division by zero.
            // Otherwise the average offset is weighted again by its own distance, and the aim
            // moves by half of it: an average offset of 8 with a factor of 1 moves the aim by 4.
            if (totalFactor > 0) {
                secondaryTarget /= totalFactor;
                float secondaryFactor = 1 - secondaryDistance.PositionClamped(secondaryTarget.magnitude);
                targetPosition += secondaryTarget * 0.5f * secondaryFactor;
            }
        }

        // Apply target setup
        Vector3 childPos = transform.position;
        targetPosition.z = childPos.z;
        targetPosition += lookahead;
        targetPosition.y += currentHeightOffset;

        // Apply locks to target
        MotionLock[] mlocks = FindLocks();

        // Slots 0 and 2 hold hard locks and negative-direction locks, and slots 1 and 3 hold
        // positive-direction locks. A hard lock in slot 0 or 2 suppresses the opposite slot
        // because the axis is already pinned.
        lockFactors = Vector3.one;
        ApplyLock(mlocks[0]);
        if (!mlocks[0].IsDefined || mlocks[0].LockDirection != 0) {
            ApplyLock(mlocks[1]);
        }
        ApplyLock(mlocks[2]);
        if (!mlocks[2].IsDefined || mlocks[2].LockDirection != 0) {
            ApplyLock(mlocks[3]);
        }

        // Animate towards target
        Vector3 newPos = transform.position;
        // Smooth time is 1 / (damping * factor): damping 2.5 at factor 1 gives 0.4 s, and a lock
        // factor of 0.6 gives about 0.67 s. A factor of zero leaves the axis still and skips the
        // division.
        var factors = motionFactors.Multiply(lockFactors);
        if(factors.x > 0) {
            float smoothTimeX = 1 / (damping.x * factors.x);
            newPos.x = Mathf.SmoothDamp(newPos.x, targetPosition.x, ref smoothDampVelocity.x, smoothTimeX);
        }
        if(factors.y > 0) {
            float smoothTimeY = 1 / (damping.y * factors.y);
            newPos.y = Mathf.SmoothDamp(newPos.y, targetPosition.y, ref smoothDampVelocity.y, smoothTimeY);
        }
        if(factors.z > 0) {
            float smoothTimeZ = 1 / (damping.z * factors.z);
            newPos.z = Mathf.SmoothDamp(newPos.z, targetPosition.z, ref smoothDampVelocity.z, smoothTimeZ);
        }
        transform.position = newPos;
    }

    public void FadeMotionIn(float duration = 1)
    {
        if (duration <= 0) {
            motionFactors = Vector3.one;
        } else {
            // motionFactors drops to zero and ramps up to one, so the camera freezes and then
            // regains its follow speed.
            Animate.FromTo(this, duration, "motionFactors", Vector3.zero, Vector3.one);
        }
    }

    public void FadeAxisMotionIn(Axis axis, float duration = 1)
    {
        if (duration <= 0) {
            motionFactors = motionFactors.SetAxis(axis, 1);
        } else {
            // Passes the lower-cased axis name to TweenStruct.Use. With no duration, only that
            // axis is set to 1.
            Animate.FromTo(this, duration, "motionFactors", 0f, 1f, TweenStruct.Use(axis.ToString().ToLower()));
        }
    }
    
    public float Tween(string property, float target, float speed)
    {
        float current = CurrentValue(property);
        if (float.IsNaN(current)) {
            return float.NaN;
        }
        // Duration is distance over speed, so going from 10 to 4 at speed 3 takes 2 s.
        // Animate.Finish first completes any running tween on the property. The returned value is
        // read after that finish and can differ from the value used for the duration.
        float duration = Mathf.Abs(target - current) / speed;
        Animate.Finish(this, property);
        float currentValue2 = CurrentValue(property);
        if (duration == 0) {
            SetCurrentValue(property, target);
        } else {
            Animate.To(this, duration, property, target).Ease(Easing.QuadraticInOut);
        }
        return currentValue2;
    }
    
    public float Reset(string property, float speed)
    {
        float target = DefaultValue(property);
        if (float.IsNaN(target)) {
            return float.NaN;
        }
        return Tween(property, target, speed);
    }

    private int IndexForLock(Axis axis, int lockDir)
    {
        if (axis == Axis.x) {
            // Hard locks share a slot with negative-direction locks, and any axis other than x
            // uses the y slots.
            return lockDir < 1 ? 0 : 1;
        } else {
            return lockDir < 1 ? 2 : 3;
        }
    }

    protected MotionLock[] FindLocks()
    {
        // Array-Indices
        // 0: Max X
        // 1: Min X
        // 2: Max Y
        // 3: Min Y
        MotionLock[] ls = new MotionLock[4];

        // Split locks with no direction and find locks that affect target position
        foreach (MotionLock l in locks) {

            int lockDir = l.LockDirection;

            int i = IndexForLock(l.axis, lockDir);

            // A hard lock always takes its slot, and a directional lock fills an empty slot. A
            // directional lock never replaces a hard lock. Between two directional locks, the one
            // whose position is closer to targetPosition on that axis wins.
            if (lockDir == 0 || !ls[i].IsDefined) {
                ls[i] = l;
            } else if (!ls[i].IsDefined || ls[i].LockDirection != 0) {
                float onAxis = targetPosition.GetAxis(l.axis);
                float dist = Mathf.Abs(l.position - onAxis);
                float oldDist = Mathf.Abs(ls[i].position - onAxis);
                if (dist < oldDist) {
                    ls[i] = l;
                }
            }
        }
        
        return ls;
    }

    protected void ApplyLock(MotionLock lk)
    {
        if (!lk.IsDefined) {
            return;
        }

        int lockDir = lk.LockDirection;

        float offset = lk.position - targetPosition.GetAxis(lk.axis);
        // Take fadeOffset 5 (direction -1) and position 100. A target at 97 gives offset 3, whose
        // sign differs from the direction, so the target is pinned at 100. A target at 103 gives
        // offset -3, inside the fade band, so the axis factor becomes 0.6. A target at 110 is left
        // alone.
        if (lockDir == 0 || Mathf.Sign(offset) != lockDir || (Mathf.Abs(offset) < 0.1f)) {
            targetPosition = targetPosition.SetAxis(lk.axis, lk.position);
        } else if (Math.Abs(offset) <= Mathf.Abs(lk.fadeOffset)) {
            float factor = Mathf.Clamp01(Mathf.Abs(offset / lk.fadeOffset));
            lockFactors = lockFactors.SetAxis(lk.axis, factor);
        }
    }
    
    public void Lock(string identifier, Axis axis, float lockedAt = float.NaN, float fadeStartOffset = 0)
    {
        // Without an explicit position, the lock is placed at the rig's current position minus
        // fadeStartOffset. A lock with the same identifier is removed first, so identifiers stay
        // unique.
        if (float.IsNaN(lockedAt)) {
            lockedAt = transform.position.GetAxis(axis);
            if (fadeStartOffset != 0) {
                lockedAt -= fadeStartOffset;
            }
        }
        Unlock(identifier);
        locks.Add(new MotionLock {
            identifier = identifier,
            axis = axis,
            position = lockedAt,
            fadeOffset = fadeStartOffset
        });
    }

    public void LockX(string identifier, float lockedAt = float.NaN, float fadeStartOffset = 0)
    {
        Lock(identifier, Axis.x, lockedAt, fadeStartOffset);
    }

    public void LockLeftX(string identifier, float lockedAt = float.NaN, float fadeStartOffset = 0)
    {
        // Offsetting by half the visible width makes the lock refer to the screen edge. A NaN
        // lockedAt stays NaN, so it still resolves from the rig's position, without that offset.
        LockX(identifier, lockedAt + Frame.HalfVisibleWidth, fadeStartOffset);
    }
    
    public void LockRightX(string identifier, float lockedAt = float.NaN, float fadeStartOffset = 0)
    {
        LockX(identifier, lockedAt - Frame.HalfVisibleWidth, fadeStartOffset);
    }

    public void LockY(string identifier, float lockedAt = float.NaN, float fadeStartOffset = 0)
    {
        Lock(identifier, Axis.y, lockedAt, fadeStartOffset);
    }

    public void JumpToLock()
    {
        // Only hard locks move the rig, and a hard lock always ends up in slot 0 or 2.
        MotionLock[] mlocks = FindLocks();
        Vector3 newPos = transform.position;
        if (mlocks[0].IsDefined && mlocks[0].LockDirection == 0) {
            newPos.x = mlocks[0].position;
        }
        if (mlocks[2].IsDefined && mlocks[2].LockDirection == 0) {
            newPos.y = mlocks[2].position;
        }
        transform.position = newPos;
    }
    
    public void Unlock(string identifer, float fadeDuration = 0)
    {
        // Only the first match is removed. A positive fadeDuration restarts that axis's motion
        // factor from zero.
        for (int i=0; i<locks.Count; i++) {
            if (locks[i].identifier == identifer) {
                if (fadeDuration > 0) {
                    FadeAxisMotionIn(locks[i].axis, fadeDuration);
                }
                locks.RemoveAt(i);
                break;
            }
        }
    }

    public void Unlock(float fadeDuration = 0)
    {
        locks.Clear();
        if (fadeDuration > 0) {
            FadeMotionIn(fadeDuration);
        }
    }

    public void RegisterSecondary(Transform target)
    {
        // Duplicates are skipped here, while RemoveSecondary drops every entry for the transform.
        if (!secondaries.Contains(target)) {
            secondaries.Add(target);
        }
    }

    public void RemoveSecondary(Transform target)
    {
        secondaries.RemoveAll(t => t == target);
    }

    protected void OnCameraTarget(object sender, CameraTargetEventArgs args)
    {
        if (args.Register) {
            RegisterSecondary(args.Target);
        } else {
            RemoveSecondary(args.Target);
        }
    }
    
    protected void OnCameraLookahead(object sender, CameraLookaheadEventArgs args)
    {
        // Events for anything other than the current follow target are ignored, as are all events
        // while follow is disabled. Zero components leave the trigger as it is, so within one
        // frame the last non-zero value on each axis wins.
        if (!enableFollow || Target == null || Target.transform != args.Target) {
            return;
        }
        
        if (args.Lookahead.x != 0) {
            triggerLookahead.x = args.Lookahead.x;
        }
        if (args.Lookahead.y != 0) {
            triggerLookahead.y = args.Lookahead.y;
        }
    }
}
