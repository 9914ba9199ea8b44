using UnityEngine;

/// <summary>
/// Changes Speed of the Player for a given time
/// </summary>
public class ChangeSpeedAction: WightAction {

    /// <summary>
    /// Walk speed multiplier
    /// </summary>
    public float factor = 1f;
    /// <summary>
    /// Jump speed multiplier
    /// </summary>
    public float jumpFactor = 1f;
    /// <summary>
    /// Duration of the effect, set to infinity for infinite
    /// </summary>
    public float duration = Mathf.Infinity;
    /// <summary>
    /// Whether to reset the speed penalty when the behaviour is disabled
    /// </summary>
    public bool resetOnDisable = false;

    [Helper]
    protected SpeedHelper speed;

    /// <summary>
    /// The penalty from the last run; it is updated in place while the helper still holds it, so
    /// repeated runs do not stack.
    /// </summary>
    protected SpeedHelper.GroundJumpPenalty currentPenalty = null;

    public ChangeSpeedAction () {
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        
        // Without resetOnDisable the penalty stays active until its validUntil time.
        if(currentPenalty != null && resetOnDisable) {
            speed.DeactivatePenalty(currentPenalty);
            currentPenalty = null;
        }
    }

    public override void Execute(WightActionContext context) {
        base.Execute(context);

        if(currentPenalty != null && speed.HasPenalty(currentPenalty)) {
            currentPenalty.walkPenalty = factor;
            currentPenalty.jumpPenalty = jumpFactor;
            // An infinite duration gives an infinite validUntil, so the penalty never runs out.
            currentPenalty.validUntil = Time.time + duration;
            speed.UpdatePenalty(currentPenalty);
        } else {
            currentPenalty = new SpeedHelper.GroundJumpPenalty {
                walkPenalty = factor,
                jumpPenalty = jumpFactor,
                validUntil = Time.time + duration
            };
            speed.ActivatePenalty(currentPenalty);
        }
        Complete(context);
    }
}
