/*
 * Moves a wight toward its walk-to target by repeatedly running followAction with the vector to a
 * goal point near the target. The goal is the target position, optionally smoothed in height,
 * shifted to the side the wight approaches from, and moved by an offset that swings on a sine in x
 * and y. Actions are throttled by actionInterval and skipped inside minDistance or when the target
 * fails the relation check. Losing the target runs idleAction.
 */
using UnityEngine;

public class FollowBehavior : WightBehavior {

    [WightAction]
    public string followAction = "walk";
    [WightAction]
    public string idleAction;

    public float actionInterval;

    public float minDistance = 5.0f;

    public float targetXOffset;
    public float targetApproachXOffset;
    public float targetXOffsetRange;
    public float targetXOffsetSpeed;
    public bool rememberApproachDirection;

    public float targetYOffset;
    public float targetYOffsetRange;
    public float targetYOffsetSpeed;

    public float targetYDamper;

    public string followRelation;
    public Condition relation;

    protected float lastActionTime;
    protected Vector3 targetOffset;
    /// <summary>
    /// Sine phases of the x and y offsets; Initialize starts them at random values.
    /// </summary>
    protected Vector3 targetOffsetTime;
    /// <summary>
    /// Holds -1 or 1 for the side of the target the goal sits on, and 0 when it must be recomputed.
    /// </summary>
    protected float approachSign;

    protected float lastTargetY;
    protected float targetYSpeed;

    [Helper]
    protected TargetHelper target;
    
    public override void Initialize() {
        base.Initialize();

        targetOffsetTime.x = UnityEngine.Random.value * Mathf.PI * 2f;
        targetOffsetTime.y = UnityEngine.Random.value * Mathf.PI * 2f;
        targetOffset.x = targetXOffset + targetXOffsetRange * Mathf.Sin(targetOffsetTime.x);
        targetOffset.y = targetYOffset + targetYOffsetRange * Mathf.Sin(targetOffsetTime.y);
    }

    protected override void OnComponentEnable() {
        base.OnComponentEnable();

        TargetChanged();
    }

    protected void TargetChanged() {
        // Resets the height smoothing to the new target's height, so SmoothDamp does not glide
        // from the old target.
        if (target.WalkTo != null) {
            lastTargetY = target.WalkTo.transform.position.y;
            targetYSpeed = 0;
        }
    }

    protected override void UpdateConsumers(bool register) {
        base.UpdateConsumers(register);

        events.Consume<TargetChangedEventArgs>(WightEvents.TARGET_CHANGED, OnTargetChanged, register);
    }

    protected void OnTargetChanged(object sender, TargetChangedEventArgs args) {
        if (!enabled || args.Type != TargetHelper.TargetType.WalkTo) { return; }

        TargetChanged();
        // idleAction runs only when a target is lost, not when one is set or replaced.
        if (args.OldTarget != null && args.NewTarget == null && !string.IsNullOrEmpty(idleAction)) {
            Core.ExecuteAction(idleAction, this);
        }
    }

    protected void FixedUpdate() {
        if (!IsLoaded) { return; }

        if (targetXOffsetSpeed > 0 && targetXOffsetRange > 0) {
            // Phase speed is (pi/2)·speed/range, so a quarter period, in which the offset moves by
            // range, takes range/speed seconds; range 2 and speed 1 give an 8 s full cycle.
            targetOffsetTime.x += 2 * Mathf.PI / 4 / targetXOffsetRange * targetXOffsetSpeed * Time.deltaTime;
            targetOffset.x = targetXOffset + targetXOffsetRange * Mathf.Sin(targetOffsetTime.x);
        }
        if (targetYOffsetSpeed > 0 && targetYOffsetRange > 0) {
            targetOffsetTime.y += 2 * Mathf.PI / 4 / targetYOffsetRange * targetYOffsetSpeed * Time.deltaTime;
            targetOffset.y = targetYOffset + targetYOffsetRange * Mathf.Sin(targetOffsetTime.y);
        }
        
        // With followRelation set, relation.Allows decides from the target's Is(followRelation)
        // result; a refusal skips the tick.
        if (target.WalkTo != null && !string.IsNullOrEmpty(followRelation) && !relation.Allows(target.WalkTo.Is(followRelation))) {
            return;
        }
        
        if (target.WalkTo != null && !string.IsNullOrEmpty(followAction)) {
            // lastActionTime changes only when the action runs, so the interval counts from the
            // last real move.
            if (lastActionTime + actionInterval > Time.time) {
                return;
            }
            var targetPosition = target.WalkTo.transform.position;
            Vector3 targetForce = targetPosition - Core.transform.position;
            
            // SmoothDamp eases the goal height over about targetYDamper seconds, carrying its
            // velocity in targetYSpeed between ticks.
            if (targetYDamper > 0) {
                targetPosition.y = Mathf.SmoothDamp(lastTargetY, targetPosition.y, ref targetYSpeed, targetYDamper);
                lastTargetY = targetPosition.y;
            }
            
            if (targetApproachXOffset != 0) {
                if (!rememberApproachDirection || approachSign == 0) {
                    // The sign is opposite to the direction toward the target, so a wight left of
                    // the target aims targetApproachXOffset to the target's left.
                    approachSign = -Mathf.Sign(targetForce.x);
                }
                targetPosition.x += targetApproachXOffset * approachSign;
            }
            targetPosition += targetOffset;
                
            targetForce = targetPosition - Core.transform.position;
            // When the remembered side no longer matches, because the wight has passed the goal,
            // the sign is cleared and recomputed on the next action.
            if (rememberApproachDirection && approachSign != 0 && -Mathf.Sign(targetForce.x) != approachSign) {
                approachSign = 0;
            }
            
            // Within minDistance of the goal, nothing runs.
            if (targetForce.magnitude > minDistance) {
                Core.ExecuteAction(followAction, this, targetForce);
                lastActionTime = Time.time;
            }
        }
    }

}
