/*
 * Changes the rigidbody's drag while the wight falls through the air and restores it once it rises
 * again or lands. FixedUpdate starts a tween when downward velocity begins and reverts it on
 * upward motion. Landing is handled by the GROUNDING_ENTER event, because FixedUpdate skips
 * grounded ticks.
 */
using UnityEngine;

using Bellafen.Tweener;

public class DragBehavior : WightBehavior {

    public float changeDelay;
    public float changeTime;
    public float changeFactor;

    /// <summary>
    /// Drag captured at Initialize and restored on revert; changeFactor multiplies it, so 0.5 with
    /// factor 4 tweens toward 2.
    /// </summary>
    protected float startDrag;
    /// <summary>
    /// Guards both branches so the tween starts once per fall, not every tick.
    /// </summary>
    protected bool changed;

    [Helper]
    protected GroundingHelper grounding;

    public override void Initialize() {
        base.Initialize();

        startDrag = Core.rigidbody.drag;
    }

    protected override void UpdateConsumers(bool register) {
        base.UpdateConsumers(register);

        events.Consume<GroundingSensorEventArgs>(WightEvents.GROUNDING_ENTER, OnGroundEnter, register);
    }

    protected void OnGroundEnter(object sender, System.EventArgs args) {
        RevertDrag();
    }

    protected void FixedUpdate() {
        if (!IsLoaded || grounding.IsGrounded) { return; }

        float velY = Core.rigidbody.velocity.y;

        if (!changed && velY < 0) {
            ChangeDrag();
        } else if (changed && velY >= 0) {
            RevertDrag();
        }
    }

    protected void ChangeDrag() {
        changed = true;

        Animate.To(
            Core.rigidbody, changeTime, "drag",
            startDrag * changeFactor
        ).Timing(TweenTiming.EaseInOutElastic)
         .Delay(changeDelay)
         .Overwrite(TweenOverwrite.AvoidDistanceConflicts);
    }
    protected void RevertDrag() {
        changed = false;

        // The tween is stopped before the assignment so a delayed or running tween cannot
        // overwrite the restored value.
        Animate.Stop(Core.rigidbody, "drag");
        Core.rigidbody.drag = startDrag;
    }
}
