using UnityEngine;
using System;

/// <summary>
/// Helps discovering and lousing the player.
/// </summary>
public class PlayerTargetBehavior : WightBehavior
{
    /// <summary>Pixel distance where to discover the player, optimally needs sensorRange configured</summary>
    public float maxDistance = 0f;
    /// <summary>Action when the player gets discovered.</summary>
    [WightAction]
    public string onPlayerEnter = null;
    /// <summary>Action when the player gets lost.</summary>
    [WightAction]
    public string onPlayerExit = null;
    /// <summary>How to check whether the player can be seen.</summary>
    public SpatialHelper.SightConfig sight = null;
    public DiscoveryConfig playerTarget = null;

    /// <summary>Remove/replace WalkTo target when player is dead?</summary>
    public bool deadRemoveWalkTo = false;
    /// <summary>Remove/replace LookAt target when player is dead?</summary>
    public bool deadRemoveLookAt = false;

    /// <summary>WORKAROUND for Reference.PlayerChanged firing directly on PlayerDied</summary>
    protected GameObject oldPlayer;
    protected bool isRegistered;
    protected bool isDead;
    protected HitpointsHelper playerHitpoints;

    [Helper]
    protected TargetHelper targets = null;
    [Helper]
    protected SpatialHelper spatial = null;
    [Helper]
    protected LayerHelper layers = null;

    public override void Initialize()
    {
        base.Initialize();

        // cleanup logical inconsistent configuration
        if (!playerTarget.useForWalkTo && deadRemoveWalkTo)
        {
            deadRemoveWalkTo = false;
        }
        if (!playerTarget.useForLookAt && deadRemoveLookAt)
        {
            deadRemoveLookAt = false;
        }

        Reference.PlayerChanged += PlayerChanged;
    }

    protected override void OnComponentEnable()
    {
        base.OnComponentEnable();

        // WORKAROUND for global events
        PlayerChanged();
    }

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);

        GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_DEPLETED", OnHitpointsDepleted, register);
    }

    protected void OnHitpointsDepleted(object sender, HitpointsEventArgs args)
    {
        // Only depletion of the current player's core counts, as the global bus carries every
        // creature.
        if (Reference.Player != null && sender == Reference.Player.GetComponent<WightCore>())
        {
            OnDead();
        }
    }

    protected void PlayerChanged()
    {
        // WORKAROUND for global events
        if (isRegistered)
        {
            // The target is lost by the old player reference, as Reference.Player may already name
            // the new one.
            targets.Lose(oldPlayer, playerTarget);
            isRegistered = false;
            isDead = false;
        }
        if (Reference.Player != oldPlayer && Reference.Player != null && !Reference.Player.Is("PlayerDead"))
        {
            // A new player starts with the configured use flags again.
            if (deadRemoveWalkTo)
            {
                playerTarget.useForWalkTo = true;
            }
            if (deadRemoveLookAt)
            {
                playerTarget.useForLookAt = true;
            }
        }
        oldPlayer = Reference.Player;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // WORKAROUND for global events
        if (isRegistered)
        {
            targets.Lose(oldPlayer, playerTarget);
            isRegistered = false;
            isDead = false;
        }
    }

    protected void FixedUpdate()
    {
        if (!IsInitialized || Reference.Player == null)
        {
            return;
        }

        // Registration is re-read from the target helper each step, so external target loss is
        // picked up.
        isRegistered = targets.HasTarget(oldPlayer, playerTarget);
        bool visible = Reference.Player.activeInHierarchy
                       && spatial.IsVisible(maxDistance, sight, Reference.Player.transform, float.NaN);

        if (visible && !isRegistered)
        {
            targets.Discover(Reference.Player, playerTarget, false);
            isRegistered = true;
            if (!string.IsNullOrEmpty(onPlayerEnter))
            {
                Core.ExecuteAction(onPlayerEnter, this);
            }
        }
        else if (!visible && isRegistered)
        {
            // Enter and exit actions fire only on a change of visibility, not every step.
            targets.Lose(Reference.Player, playerTarget);
            isRegistered = false;
            if (!string.IsNullOrEmpty(onPlayerExit))
            {
                Core.ExecuteAction(onPlayerExit, this);
            }
        }
    }

    protected void OnDead()
    {
        isDead = true;
        if (deadRemoveWalkTo)
        {
            // This changes the shared config until the player changes.
            playerTarget.useForWalkTo = false;
        }
        if (deadRemoveLookAt)
        {
            playerTarget.useForLookAt = false;
        }
        // force target update (maybe WalkTo target must be replaced)
        if (isRegistered)
        {
            // Discovering again makes the target helper apply the changed use flags.
            targets.Discover(Reference.Player, playerTarget, false);
        }
    }
}
