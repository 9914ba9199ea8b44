/*
 * Runs a knockout on the creature through one coroutine. The coroutine drops or loses items in the
 * listed slots, pushes feature states, turns and waits for the turn, plays a sound and may knock
 * the creature back from whatever hurt it. It then plays an intro and a looping animation for
 * duration seconds and completes. Cleanup stops the animation and sound and pops the pushed
 * feature states. Because Cleanup pops by the same flags, these must not change while the action
 * runs.
 */
using UnityEngine;
using System.Collections;

public class KnockoutAction : WightAction
{
    /// <summary>
    /// Records which component hurt the creature and with which hurt type. Only the (sender, type)
    /// constructor sets them; the target and direction constructors ignore their arguments and
    /// leave HurtSender null.
    /// </summary>
    public class KnockoutWightActionContext : WightActionContext
    {
        public KnockoutWightActionContext(MonoBehaviour sender, HurtType type)
        {
            HurtSender = sender;
            HurtType = type;
        }

        public KnockoutWightActionContext()
        {
        }

        public KnockoutWightActionContext(GameObject target)
        {
        }

        public KnockoutWightActionContext(Vector3 direction)
        {
        }

        public MonoBehaviour HurtSender { get; protected set; }
        public HurtType HurtType { get; protected set; }
    }

    [HelperAttribute]
    protected AnimationHelper animator;
    [HelperAttribute]
    protected PickupHelper pickup;
    [HelperAttribute]
    protected SpatialHelper spatial;

    [HelperAttribute]
    protected SoundHelper sounds;

    [HelperAttribute]
    protected FeatureHelper features;
    [HelperAttribute]
    protected GroundingHelper grounding;

    /// <summary>
    /// Total knockout time, intro included. At zero the intro and looping animations are skipped.
    /// </summary>
    public float duration = 0f;

    /// <summary>
    /// None means keep the current facing.
    /// </summary>
    public SpatialHelper.Rotation turn = SpatialHelper.Rotation.None;

    /// <summary>
    /// Each dropSlots entry runs the drop action once. loseSlots also runs it but with an extra
    /// true argument.
    /// </summary>
    public PickupHelper.PickupSlot[] dropSlots;
    public PickupHelper.PickupSlot[] loseSlots;

    public bool triggerKnockout = false;
    public bool headNoLookAt = false;
    public bool headNoGroundCollisions = false;

    /// <summary>
    /// Direction of the knockback velocity before it is mirrored and normalized.
    /// </summary>
    public Vector2 hurtJumpDirection;
    public float hurtJumpStrength = 0f;

    public AnimationDef introAnimation = new AnimationDef()
    {
        animations = new AnimationClipDef[] { },
        setup = AnimationConfig.SetupType.IntermissionFullBody
    };

    public AnimationDef loopedAnimation = new AnimationDef()
    {
        animations = new AnimationClipDef[] { },
        setup = AnimationConfig.SetupType.IntermissionFullBody
    };

    /// <summary>
    /// The name of the action run for each drop and lose slot; when empty, no items are dropped.
    /// </summary>
    protected string dropAction = "drop";

    public KnockoutAction()
    {
        if (null == type)
        {
            type = "knockout";
        }
        contextType = typeof(KnockoutWightActionContext);
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        StartCoroutine(KnockoutCoroutine(context));
    }

    protected IEnumerator KnockoutCoroutine(WightActionContext context)
    {
        KnockoutWightActionContext knockoutContext = context as KnockoutWightActionContext;

        float introtLength = 0f;

        // drop items from specified slots
        if (dropSlots.Length > 0 && !string.IsNullOrEmpty(dropAction))
        {
            foreach (PickupHelper.PickupSlot slot in dropSlots) 
            {
                Core.ExecuteAction(dropAction, context, slot);
            }
        }
        if (loseSlots.Length > 0 && !string.IsNullOrEmpty(dropAction))
        {
            foreach (PickupHelper.PickupSlot slot in loseSlots)
            {
                Core.ExecuteAction(dropAction, context, slot, true);
            }
        }

        // store feature states
        if (headNoLookAt)
        {
            features.PushState(type, "LookAt", false);
        }
        if (triggerKnockout)
        {
            features.PushState(type, "Awake", false);
        }
        if (headNoGroundCollisions)
        {
            features.PushState(type, "HeadCollisions", false);
        }

        // direction to...
        SpatialHelper.Rotation turnRotation = turn;
        if (turnRotation == SpatialHelper.Rotation.None)
        {
            turnRotation = SpatialHelper.dirToRot[spatial.CurrentDirection()];
        }

        // The coroutine waits until the turn has finished before anything else happens.
        yield return StartCoroutine(Core.ExecuteActionAndWait("turn", turnRotation, AnimationConfig.SetupType.IntermissionFullBody));

        context.soundData = sounds.Play(this, "Knockout");

        // Knockback needs a positive strength and a known sender, and it is skipped when the
        // sender counts as a Creature.
        if (hurtJumpStrength > 0f && null != knockoutContext.HurtSender &&
            !Relations.Is(knockoutContext.HurtSender.gameObject, "Creature"))
        {

            
            MonoBehaviour source = knockoutContext.HurtSender;
            Vector3 sourceDirection = Vector3.zero;
            if (null != source.rigidbody)
            {
                // 225 is 15 squared, so only a sender moving faster than 15 units per second
                // pushes along its own motion. Slower senders use their position instead.
                if (source.rigidbody.velocity.sqrMagnitude > 225f)
                {
                    sourceDirection = source.rigidbody.velocity * -1f;
                }
            }

            if (sourceDirection == Vector3.zero)
            {
                sourceDirection = source.transform.position - Core.transform.position;
            }
            Vector2 force = hurtJumpDirection;
            // The x part is flipped against the source's side, pushing the creature away from it.
            force.x *= -Mathf.Sign(sourceDirection.x);
            // An airborne creature hit from above gets no upward push.
            if (sourceDirection.y > 0 && !grounding.IsGrounded)
            {
                force.y = 0;
            }
            // Example: direction (1,1), strength 10, source to the right gives (-7.07, 7.07).
            force = force.normalized * hurtJumpStrength;

            // A faster horizontal speed in the same direction is kept. With vx -12 and a force x
            // of -7.07, x stays -12.
            if (Mathf.Abs(Core.rigidbody.velocity.x) > Mathf.Abs(force.x))
            {
                if (Mathf.Sign(force.x) == Mathf.Sign(Core.rigidbody.velocity.x))
                {
                    force.x = Core.rigidbody.velocity.x;
                }
            }
            Core.rigidbody.velocity = force;
        }

        AnimationHelper.AnimationData introData = null;
        if (introAnimation.HasAnimations && duration > 0)
        {
            // play intro animation
            introData = animator.PlayOnce(introAnimation);
            // Subtracted below so the intro counts toward duration.
            introtLength = animator.GetLength(introData, false);

            yield return new WaitForSeconds(introtLength);
            if (!context.IsExecuting)
            {
                yield break;
            }
        }

        if (loopedAnimation.HasAnimations && duration > 0)
        {
            // play looped animation
            context.animationData = animator.Play(loopedAnimation, true);
        }

        // The remaining time is duration minus the intro length. With duration 3 and a 1-second
        // intro, this waits 2 seconds.
        yield return new WaitForSeconds(duration - introtLength);

        if (!context.IsExecuting)
        {
            yield break;
        }

        // This stop runs only on normal completion. After an abort the coroutine leaves early and
        // Cleanup stops the animation instead.
        if (loopedAnimation.HasAnimations)
        {
            // stop looped animation
            animator.Stop(context.animationData);
        }

        Complete(context);
    }

    protected override void Cleanup(WightActionContext context, bool successful)
    {
        base.Cleanup(context, successful);

        animator.Stop(context.animationData);

        sounds.ActionEnded(context);

        // Each pop matches the push made under the same flag and the same type key.
        if (triggerKnockout)
        {
            features.PopState(type, "Awake");
        }
        if (headNoLookAt)
        {
            features.PopState(type, "LookAt");
        }
        if (headNoGroundCollisions)
        {
            features.PopState(type, "HeadCollisions");
        }
    }
}
