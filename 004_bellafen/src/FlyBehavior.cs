/*
 * Switches a wight between walking and flying as it leaves and touches ground. Leaving ground
 * starts a fly animation (or its wielding variant when the right hand holds a usable pickup),
 * pushes a "fly" physics material and runs startFlyAction. Touching ground stops it, plays a
 * throttled land animation and a landing sound for the ground type, pops the material and runs
 * landAction. Grounding events and FixedUpdate both run the checks, pickup and drop events swap
 * the two fly animations mid-flight, and a long enough fall asks the camera to look down.
 */
using System;
using UnityEngine;

using Bellafen.Tweener;

public class FlyBehavior : WightBehavior {

    [WightAction]
    public string startFlyAction;
    [WightAction]
    public string landAction;
    
    public AnimationDef flyAnimation = new AnimationDef { animations = new AnimationClipDef[] { new AnimationClipDef { animation = "fly" } }, setup = AnimationConfig.SetupType.Fly };
    public AnimationDef flyWieldAnimation = new AnimationDef { animations = new AnimationClipDef[] { new AnimationClipDef { animation = "FlyAttack" } }, setup = AnimationConfig.SetupType.Fly };
    public AnimationDef landAnimation = new AnimationDef { animations = new AnimationClipDef[] { new AnimationClipDef { animation = "land" } }, setup = AnimationConfig.SetupType.Land };
    
    public float flyAfterGroundDelay = .3f;
    /// <summary>
    /// Window after a jump start during which ground contact does not end flight.
    /// </summary>
    protected float jumpFlyTime = .3f;
    public bool fallLookahead;
    public float lookaheadDelay = .5f;

    protected float jumpFlyStart;
    /// <summary>
    /// Zero means the wight is not falling; otherwise it holds the time the current fall began.
    /// </summary>
    protected float fallStart;
    protected bool isFlying;
    protected bool isJumping;

    protected AnimationHelper.AnimationData flyData;
    protected AnimationHelper.AnimationData flyWieldData;
    protected AnimationHelper.AnimationData landData;
    /// <summary>
    /// Starting at float.MinValue lets the first landing play its animation.
    /// </summary>
    protected float lastLandAnimationTime = float.MinValue;
    
    [Helper]
    protected GroundingHelper grounding;
    [Helper]
    protected AnimationHelper animator;
    [Helper]
    protected PhysicMaterialHelper physicsMaterial;
    [Helper]
    protected PickupHelper pickup;
    [Helper]
    protected SoundHelper sounds;

    protected override void UpdateConsumers(bool register) {
        base.UpdateConsumers(register);

        events.Consume<GroundingSensorEventArgs>(WightEvents.GROUNDING_ENTER, OnGroundEnter, register);
        events.Consume<EventArgs>(WightEvents.GROUNDING_LEAVE, OnGroundLeave, register);
        events.Consume<PickupEventArgs>(WightEvents.PICKED_UP, OnPickup, register);
        events.Consume<PickupEventArgs>(WightEvents.DROPPED, OnDrop, register);
        events.Consume<EventArgs>(WightEvents.WIGHT_DROPPED, OnWightDrop, register);
        events.Consume<EventArgs>(WightEvents.JUMP_START, OnJumpStart, register);
    }

    protected void OnPickup(object sender, PickupEventArgs args) {
        // Only the right slot matters; the plain and wielding fly animations are exchanged so only
        // one of them plays.
        if (isFlying && args.Slot == PickupHelper.PickupSlot.Right) {
            if (flyData != null) {
                animator.Stop(flyData);
                flyData = null;
            }
            if (flyWieldData == null) {
                flyWieldData = animator.Play(flyWieldAnimation);
            }
        }
    }

    protected void OnDrop(object sender, PickupEventArgs args) {
        if (isFlying && args.Slot == PickupHelper.PickupSlot.Right) {
            if (flyWieldData != null) { 
                animator.Stop(flyWieldData);
                flyWieldData = null;
            }
            if (flyData == null) {
                flyData = animator.Play(flyAnimation);
            }
        }
    }

    protected void OnWightDrop(object sender, EventArgs args) {
        if (isFlying) {
            StartFlying();
        }
    }

    protected void OnJumpStart(object sender, EventArgs args) {
        if (!enabled) { return; }

        // Recording the jump time lets CheckGroundEnter ignore the ground contact that is still
        // present at take-off.
        jumpFlyStart = Time.time;
        // Make sure we were flying after jump, since we could
        // be stunned during jump...
        if (!isFlying) {
            StartFlying();
        }
    }

    protected void OnGroundEnter(object sender, GroundingSensorEventArgs args) {
        CheckGroundEnter();
    }

    protected void OnGroundLeave(object sender, EventArgs args) {
        CheckGroundLeave();
    }

    protected void FixedUpdate() {
        if (!IsLoaded) { return; }
        
        // We have to check ground collisions here as well because ground collisions are
        // only state after/within Update calls, therefore inside FixedUpdate our grounding
        // state might not be up-to-date, unless we do it ourselfes.
        CheckGroundEnter();
        CheckGroundLeave();
        
        // Do lookahead lookahead when falling
        bool isFalling = isFlying && Core.rigidbody.velocity.y < 0;
        if (isFalling && fallStart == 0) {
            fallStart = Time.time;
        } else if (!isFalling && fallStart > 0) {
            fallStart = 0;
        }
        // Once a fall has lasted longer than lookaheadDelay, a downward camera lookahead is fired
        // on the global bus every tick until the fall ends.
        if (fallLookahead && isFalling && fallStart + lookaheadDelay < Time.time) {
            GlobalEvents.Bus.Fire("CAMERA_LOOKAHEAD", Core, new CameraLookaheadEventArgs(Core.transform, new Vector2(0, -1)));
        }
    }

    protected void CheckGroundEnter() {
        // Checking isFlying and not waiting for flyAfterGroundDelay
        // because we want to land as soon as we enter ground, but don't
        // want to stop as soon as we leave for a frame (eg walking
        // over bumps).
        if (isFlying && grounding.IsGrounded && jumpFlyStart + jumpFlyTime < Time.time) {
            StopFlying();
        }
    }

    protected void CheckGroundLeave() {
        // Flight starts only when GroundedWithTolerance(flyAfterGroundDelay) reports false, so
        // short gaps within the tolerance keep the wight walking.
        if (!isFlying && !grounding.GroundedWithTolerance(flyAfterGroundDelay)) {
            StartFlying();
        }
    }

    protected void StartFlying() {
        isFlying = true;

        // Both fly animations are stopped before one is chosen, so calls from OnWightDrop or
        // OnJumpStart do not leave two playing.
        animator.Stop(flyData);
        animator.Stop(flyWieldData);
        if (pickup.CanUsePickupInSlot(PickupHelper.PickupSlot.Right)) {
            flyWieldData = animator.Play(flyWieldAnimation);
        } else {
            flyData = animator.Play(flyAnimation);
        }

        // Pushed under the "fly" key and popped under the same key in StopFlying.
        physicsMaterial.Push("fly", PhysicMaterialConfig.MaterialType.WalkMaterial);

        if (!string.IsNullOrEmpty(startFlyAction)) {
            Core.ExecuteAction(startFlyAction, this);
        }
    }

    protected void StopFlying() {
        isFlying = false;

        animator.Stop(flyData);
        flyData = null;
        animator.Stop(flyWieldData);
        flyWieldData = null;
        // The land animation replays only after twice its length has passed since the last one, so
        // a 0.5 s clip plays at most once per second.
        if (lastLandAnimationTime + 2 * animator.GetLength(landData, false) < Time.time) {
            lastLandAnimationTime = Time.time;
            landData = animator.PlayOnce(landAnimation);
        }

        physicsMaterial.Pop("fly");

        if (!string.IsNullOrEmpty(landAction)) {
            Core.ExecuteAction(landAction, this);
        }

        // Ground type "Silent" skips the landing sound; other types are reduced by
        // StrangeObject.SimpleGroundType before the "Land" sound is picked.
        if (grounding.GroundType != "Silent") {
            string groundTypeType = StrangeObject.SimpleGroundType(grounding.GroundType);
            sounds.PlayExtended("Land", groundTypeType, "Ground");
        }
    }

}
