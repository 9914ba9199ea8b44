/*
 * Applies one step of flight force toward the action direction. The direction is split into
 * horizontal and vertical parts, and each part is pushed with a damped force scaled by the speed
 * helper's jump penalty. The action can also fire a camera lookahead event and run the "turn"
 * action before it completes in the same call.
 */
using UnityEngine;

public class FlyAction : WightAction
{
    public bool cameraLookahead = false;

    [HelperAttribute]
    protected SpatialHelper spatial;
    [HelperAttribute]
    protected SpeedHelper speed;

    /// <summary>
    /// Force multiplier applied to the damped direction before the jump penalty.
    /// </summary>
    public float strength = 60.0f;
    /// <summary>
    /// Velocity handed to DampedDirection as its reference, also scaled by the jump penalty.
    /// </summary>
    public float targetVelocity = 16.0f;
    /// <summary>
    /// flyUp and flyDown each let the matching vertical direction add force. Horizontal force is
    /// always applied when a horizontal direction exists.
    /// </summary>
    public bool flyUp = true;
    public bool flyDown = true;
    public bool turn = true;

    public FlyAction()
    {
        if (null == type)
        {
            type = "fly";
        }
        contextType = typeof(TargetWightActionContext);
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        TargetWightActionContext targetContext = (TargetWightActionContext)context;

        Vector3 direction = spatial.ActionDirection(targetContext);

        SpatialHelper.Direction verticalDir = spatial.GetVerticalDirection(direction);
        SpatialHelper.Direction horizontalDir = spatial.GetHorizontalDirection(direction);

        // With a penalty of 0.5, defaults give a velocity of 8 and a strength of 30.
        float vel = targetVelocity * speed.JumpPenalty;
        float str = strength * speed.JumpPenalty;
        // horizontal direction
        if (horizontalDir != SpatialHelper.Direction.None)
        {
            var dampedDir = spatial.DampedDirection(SpatialHelper.direction[horizontalDir], vel);
            // Force is added, not set, so repeated Execute calls build up motion under the
            // rigidbody's physics.
            Core.rigidbody.AddForce(dampedDir * str);
        }
        // vertical direction
        if ((flyUp && verticalDir == SpatialHelper.Direction.Up) ||
            (flyDown && verticalDir == SpatialHelper.Direction.Down))
        {
            var dampedDir = spatial.DampedDirection(SpatialHelper.direction[verticalDir], vel);
            Core.rigidbody.AddForce(dampedDir * str);
        }

        if (cameraLookahead && null != FollowCamera.Main)
        {
            // The lookahead event fires only while horizontal speed is above 1, so the camera is
            // not moved when the creature is nearly still.
            if (Mathf.Abs(spatial.RootVelocity().x) > 1)
            {
                GlobalEvents.Bus.Fire("CAMERA_LOOKAHEAD", Core, new CameraLookaheadEventArgs(Core.transform, SpatialHelper.direction[horizontalDir]));
            }
        }

        if (turn)
        {
            // turn in direction
            Core.ExecuteAction("turn", direction, AnimationConfig.SetupType.Default);
        }
        Complete(context);
    }

    override protected void Cleanup(WightActionContext context, bool successful)
    {
        base.Cleanup(context, successful);
    }
}
