/*
 * Decides which one-sided platforms this wight passes through. FixedUpdate refreshes once the
 * wight has moved 0.1 units. UpdatePlatforms sorts nearby platforms into above and below, with
 * hysteresis. It then ignores collisions with the above ones, with platforms forced by the chase
 * target, and with the platform being jumped down from, and turns collision back on for the rest.
 * GROUND_ARBITRAGE rejects grounding on ignored platforms. JUMP_DOWN opens a time window,
 * GROUNDING_ENTER ends a jump-down, and TARGET_CHANGED links to the target's own instance.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Allows jump-through platforms, controls collision ignore and currently also chasing and following through.
/// </summary>
public class OneSidedPlatformBehavior : WightBehavior
{
    public float distanceMargin = 1f; /// <!-- find platforms only in this horizontal distance -->
    public float activationMargin = 0.5f; /// <!-- checks whether my origin is above platform at least by this margin -->
    public float jumpDownDuration = 1f; /// <!-- how long my jump down is valid -->

    /// <summary>
    /// The target's instance of this behaviour. While set, it drives forceIgnore and forceCollide.
    /// </summary>
    protected OneSidedPlatformBehavior targetBehavior;
    protected OneSidedPlatform jumpDownFrom;

    protected Vector3 lastPosition;
    /// <summary>
    /// A squared threshold of 0.01, which means 0.1 units of movement.
    /// </summary>
    protected float minSqrUpdateDelta = 0.1f * 0.1f;

    /// <summary>
    /// The last-frame sets are swapped with the current ones on each update instead of being
    /// reallocated.
    /// </summary>
    protected HashSet<OneSidedPlatform> platforms = new HashSet<OneSidedPlatform>();
    protected HashSet<OneSidedPlatform> platformsAbove = new HashSet<OneSidedPlatform>();
    protected HashSet<OneSidedPlatform> lastPlatformsAbove = new HashSet<OneSidedPlatform>();
    protected HashSet<OneSidedPlatform> platformsBelow = new HashSet<OneSidedPlatform>();
    protected HashSet<OneSidedPlatform> forceIgnore = new HashSet<OneSidedPlatform>();
    protected HashSet<OneSidedPlatform> forceCollide = new HashSet<OneSidedPlatform>();
    protected HashSet<OneSidedPlatform> isIgnoring = new HashSet<OneSidedPlatform>();
    protected HashSet<OneSidedPlatform> lastIsIgnoring = new HashSet<OneSidedPlatform>();
    /// <summary>
    /// Negative infinity keeps the jump-down window closed until the first JUMP_DOWN.
    /// </summary>
    protected float jumpDownTime = float.NegativeInfinity;

    [Helper]
    protected GroundingHelper grounding = null;
    [Helper]
    protected TargetHelper targets = null;

    /// has collision to specific platform ignored?
    public bool IsIgnoring(OneSidedPlatform pf)
    {
        return platformsAbove.Contains(pf);
    }

    /// All platforms above of me.
    public IEnumerable<OneSidedPlatform> PlatformsAbove
    {
        get
        {
            return platformsAbove;
        }
    }

    /// All platforms below of me.
    public IEnumerable<OneSidedPlatform> PlatformsBelow
    {
        get
        {
            return platformsBelow;
        }
    }

    protected void UpdatePlatforms()
    {
        Bounds selfBounds = Core.collider.bounds;
        Vector3 pos = Core.transform.position;
        pos.y = selfBounds.min.y;
        Vector3 rayCastPos = pos;
        // The test point sits at the feet, raised by activationMargin. Feet at y=2 with a margin
        // of 0.5 test from 2.5.
        rayCastPos.y += activationMargin;

        platforms.Clear();
        platforms.UnionWith(OneSidedPlatform.FindPlatforms(selfBounds.min.x - distanceMargin, selfBounds.max.x + distanceMargin));

        // From here on, swap holds last update's above set, which is used for hysteresis.
        HashSet<OneSidedPlatform> swap = platformsAbove;
        platformsAbove = lastPlatformsAbove;
        lastPlatformsAbove = swap;
        platformsAbove.Clear();
        platformsBelow.Clear();
        forceIgnore.Clear();
        forceCollide.Clear();

        foreach (OneSidedPlatform platform in platforms)
        {
            // A platform that was above last time is tested from the feet instead of the raised
            // point. It also stays above while the wight moves upward, so a jump through it does
            // not snap back.
            bool hysterese = swap.Contains(platform);
            int platformOrigin = platform.PositionOf(hysterese ? pos : rayCastPos);
            bool isAbove = platformOrigin == -1 || (hysterese && Core.rigidbody.velocity.y > 0f);
            if (isAbove)
            {
                platformsAbove.Add(platform);
            }
            else
            {
                platformsBelow.Add(platform);
            }
        }

        if (targetBehavior != null)
        {
            List<OneSidedPlatform> under = targetBehavior.PlatformsAbove.Intersect(platformsBelow).ToList();
            List<OneSidedPlatform> beside = targetBehavior.PlatformsAbove.Intersect(platformsAbove).ToList();

            foreach (var pf in under)
            {
                forceIgnore.Add(pf);
            }
            foreach (var pf in beside)
            {
                forceCollide.Add(pf);
            }
        }

        // After this swap, swap holds last update's ignored set. Platforms still ignored are
        // removed from it, and the leftovers get collision back.
        swap = isIgnoring;
        isIgnoring = lastIsIgnoring;
        lastIsIgnoring = swap;

        foreach (OneSidedPlatform pf in platformsAbove)
        {
            if (forceIgnore.Contains(pf) || forceCollide.Contains(pf) || pf == jumpDownFrom)
            {
                continue;
            }
            pf.SetIgnoreCollisions(Core.Identity, true);
            isIgnoring.Add(pf);
            swap.Remove(pf);
        }

        foreach (OneSidedPlatform pf in forceIgnore)
        {
            if (pf == jumpDownFrom)
            {
                continue;
            }
            pf.SetIgnoreCollisions(Core.Identity, true);
            isIgnoring.Add(pf);
            swap.Remove(pf);
        }

        // Turns collision back on only for platforms that were ignored last time and no longer
        // are.
        foreach (OneSidedPlatform pf in swap)
        {
            pf.SetIgnoreCollisions(Core.Identity, false);
        }
        swap.Clear();

        // This comes last, so if the loop above turned collision back on for the jump-down
        // platform, it is ignored again here.
        if (jumpDownFrom != null)
        {
            jumpDownFrom.SetIgnoreCollisions(Core.Identity, true);
            isIgnoring.Add(jumpDownFrom);
        }
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    protected void FixedUpdate()
    {
        if (!IsLoaded)
        {
            return;
        }

        // A step of 0.05 gives 0.0025, below 0.01, so no update runs. lastPosition starts at the
        // origin.
        float sqrDelta = (Core.transform.position - lastPosition).sqrMagnitude;
        if (sqrDelta >= minSqrUpdateDelta)
        {
            UpdatePlatforms();
            lastPosition = Core.transform.position;
        }
    }

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);

        events.Consume<GroundingSensorEventArgs>("GROUND_ARBITRAGE", OnGroundArbitrage, register);
        events.Consume<GroundingSensorEventArgs>("GROUNDING_ENTER", OnGroundEnter, register);
        events.Consume<EventArgs>("JUMP_DOWN", OnJumpDown, register);
        events.Consume<TargetChangedEventArgs>("TARGET_CHANGED", OnTargetChanged, register);
    }

    protected void OnGroundArbitrage(object sender, GroundingSensorEventArgs args)
    {
        OneSidedPlatform pf = OneSidedPlatform.GetPlatform(args.Ground);
        // Inside the window, a platform that allows jump-down becomes jumpDownFrom and grounding
        // on it is refused. Resetting the time means one JUMP_DOWN is used only once. Jumping at
        // t=5 with a duration of 1 is valid until t=6.
        if (jumpDownTime + jumpDownDuration >= Time.time && pf != null && pf.enableJumpDown)
        {
            jumpDownFrom = pf;
            jumpDownTime = float.NegativeInfinity;
            args.Reject();
            return;
        }
        // Refusal continues until a grounding enter clears jumpDownFrom.
        if (jumpDownFrom != null && pf == jumpDownFrom)
        {
            args.Reject();
            return;
        }
        // Grounding is also refused on any platform currently counted as above, or forced ignored
        // for the chase.
        if (platformsAbove.Any(p => p.ContainsCollider(args.Collider))
            || forceIgnore.Any(p => p.ContainsCollider(args.Collider)))
        {
            args.Reject();
            return;
        }
    }

    protected void OnGroundEnter(object sender, GroundingSensorEventArgs args)
    {
        jumpDownFrom = null;
    }

    protected void OnTargetChanged(object sender, TargetChangedEventArgs args)
    {
        if (args.NewTarget != null)
        {
            // Becomes null when the new target has no such behaviour, which switches off the
            // forced sets.
            targetBehavior = args.NewTarget.GetComponentInChildren<OneSidedPlatformBehavior>();
        }
        else
        {
            targetBehavior = null;
        }
    }

    protected void OnJumpDown(object sender, EventArgs args)
    {
        jumpDownTime = Time.time;
    }
}
