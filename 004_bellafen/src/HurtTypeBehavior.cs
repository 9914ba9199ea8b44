/*
 * Runs a single configured action when a received hit matches. An exact nonzero hurtType is tried
 * first. After that, each enabled category flag is tested with Hurt.Is. Nothing happens when no
 * action is set.
 */
using UnityEngine;
using System;

/// <summary>
/// Actions are fired on incoming impacts.
/// </summary>
public class HurtTypeBehavior : WightBehavior
{
    public bool damage0 = false;
    public bool damage1 = false;
    public bool damage2 = false;
    public bool damage3 = false;
    public bool deadly = false;
    public bool restore = false;
    public HurtType hurtType = 0;
    [WightAction]
    public string action = null;

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);

        events.Consume<HurtEventArgs>("HITPOINTS_RECEIVED", OnHurt, register);
    }

    protected void OnHurt(object sender, HurtEventArgs args)
    {
        if (string.IsNullOrEmpty(action))
        {
            return;
        }

        bool matched = false;

        // A hurtType of 0 turns off the exact match. The else-if chain stops at the first match,
        // so the action runs at most once per hit.
        if (hurtType != 0 && hurtType == args.Type)
        {
            matched = true;
        }
        else if (damage0 && Hurt.Is(args.Type, HurtType.HurtCategory0))
        {
            matched = true;
        }
        else if (damage1 && Hurt.Is(args.Type, HurtType.HurtCategory1))
        {
            matched = true;
        }
        else if (damage2 && Hurt.Is(args.Type, HurtType.HurtCategory2))
        {
            matched = true;
        }
        else if (damage3 && Hurt.Is(args.Type, HurtType.HurtCategory3))
        {
            matched = true;
        }
        else if (deadly && Hurt.Is(args.Type, HurtType.DeadlyDamage))
        {
            matched = true;
        }
        else if (restore && Hurt.Is(args.Type, HurtType.Restore))
        {
            matched = true;
        }

        if (matched)
        {
            // The sender's game object is passed as the action argument.
            Core.ExecuteAction(action, this, args.Sender.gameObject);
        }
    }
}
