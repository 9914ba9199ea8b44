/*
 * Launches the creature into a jump. CanExecute checks grounding within a tolerance and the
 * minimum interval between jumps. Execute picks a horizontal direction, shapes jumpDirection with
 * it and applies the scaled strength to the rigidbody in one of three modes. Initialize must run
 * before Execute, since it publishes the JUMP_START and JUMP_DOWN events that Execute fires.
 */
using System;
using UnityEngine;

public class JumpAction : WightAction
{
    [HelperAttribute]
    protected SpatialHelper spatial;
    [HelperAttribute]
    protected GroundingHelper grounding;

    [HelperAttribute]
    protected SoundHelper sounds;

    [HelperAttribute]
    protected SpeedHelper speed;

    protected EventPublication<EventArgs> WightJumpStart;
    protected EventPublication<EventArgs> WightJumpDown;

    /// <summary>
    /// Base jump vector; only its x part is changed by direction or current speed.
    /// </summary>
    public Vector3 jumpDirection = new Vector3(1f, 1.2f, 0);
    public JumpType jumpType = JumpType.VelocityChange;
    public float jumpStrength = 20f;
    /// <summary>
    /// Passed to the grounding helper together with landResetsInterval.
    /// </summary>
    public float minJumpInterval = 0f;
    public bool landResetsInterval = true;
    public bool useCurrentVelocity = false;
    /// <summary>
    /// Horizontal speed at which a velocity-based jump reaches its full sideways part.
    /// </summary>
    public float maxJumpAtVelocity = 16f;
    public bool needsToBeGrounded = true;
    public float groundTolerance = 0f;

    public JumpAction()
    {
        if (null == type)
        {
            type = "jump";
        }
        contextType = typeof(EmptyTargetWightActionContext);
    }

    public override void Initialize()
    {
        base.Initialize();
        // Publish receives the current field and returns the publication to keep.
        WightJumpStart = events.Publish<EventArgs>("JUMP_START", WightJumpStart);
        WightJumpDown = events.Publish<EventArgs>("JUMP_DOWN", WightJumpDown);
    }

    public override bool CanExecute(WightActionContext context)
    {
        if (needsToBeGrounded && !grounding.GroundedWithTolerance(groundTolerance))
        {
            return false;
        }
        if (!grounding.CheckJumpInterval(minJumpInterval, landResetsInterval))
        {
            return false;
        }
        return true;
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        TargetWightActionContext targetContext = (TargetWightActionContext)context;
        Vector3 direction;
        // Direction comes from, in order: the action direction, the context's own direction, or
        // the current facing.
        if (useCurrentVelocity)
        {
            direction = spatial.ActionDirection(targetContext);
        }
        else if (targetContext.HasDirection)
        {
            direction = targetContext.GetDirection(Core);
        }
        else
        {
            direction = SpatialHelper.direction[spatial.CurrentDirection()];
        }
            
        Vector3 jumpDir = jumpDirection;
        if (useCurrentVelocity)
        {
            // x follows the current speed, not the chosen direction. With vx -8 and a limit of 16,
            // x becomes -0.5. With vx 20 it is clamped to 1.
            jumpDir.x = Mathf.Clamp01(Math.Abs(Core.rigidbody.velocity.x) / maxJumpAtVelocity) * Mathf.Sign(Core.rigidbody.velocity.x);
        }
        else
        {
            jumpDir = spatial.HorizontalDirection(jumpDir, direction.x);
        }
        // The speed helper's jump penalty scales every jump mode.
        float str = jumpStrength * speed.JumpPenalty;
        if (jumpType == JumpType.VelocityOverwrite)
        {
            // VelocityOverwrite discards existing momentum. With the defaults and no penalty,
            // velocity becomes (20, 24, 0).
            Core.rigidbody.velocity = jumpDir * str;
        }
        else if (jumpType == JumpType.VelocityChange)
        {
            // VelocityChange adds to the current velocity and ignores mass. Impulse below is
            // divided by mass.
            Core.rigidbody.AddForce(jumpDir * str, ForceMode.VelocityChange);
        }
        else
        {
            Core.rigidbody.AddForce(jumpDir * str, ForceMode.Impulse);
        }

        // "jump:down" hops off a one-sided platform: its landing on it is let through.
        if (ActionArgument(context.Type) == "down")
        {
            WightJumpDown.Fire(this, null);
        }

        sounds.Play(this, "Jump");
        // JUMP_START is fired only after the action has completed.
        Complete(context);
        WightJumpStart.Fire(this, null);
    }

    protected override void Cleanup(WightActionContext context, bool successful)
    {
        base.Cleanup(context, successful);
    }

    public enum JumpType
    {
        Impulse,
        VelocityOverwrite,
        VelocityChange
    }
}
