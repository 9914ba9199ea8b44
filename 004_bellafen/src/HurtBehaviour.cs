/*
 * Turns each received hit into a hitpoint change, sounds and follow-up actions. OnHurt adds up the
 * modifiers and action names of every HurtConfig whose type equals the hit's type. If none match,
 * it falls back to the one category config that Hurt.Category selects. The total and the actions
 * go out as a HURT_ARBITRAGE event, and any listener may Reject them. Only an accepted result
 * changes hitpoints, spawns the shared hurt prefab, plays a Hurt or Heal sound and runs the
 * actions. When the wight is picked up, every occupied pickup slot is detached and sent OnLose.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Actions are fired on incoming impacts.
/// </summary>
public class HurtBehaviour : WightBehavior
{
    public const string HURT_ARBITRAGE = "HURT_ARBITRAGE";

    protected EventPublication<HurtArbitrageEventArgs> HurtArbitrage;

    public HurtCategories categories;
    /// <summary>
    /// Entries are exact-type overrides. Entries of the same type all add up: two entries with
    /// modifiers -1 and -2 give -3.
    /// </summary>
    public HurtConfig[] hurts;

    [Helper]
    protected HitpointsHelper hitpoints = null;
    [Helper]
    protected PickupHelper pickups = null;
    [Helper]
    protected SoundHelper sounds = null;

    public override void Initialize()
    {
        base.Initialize();
        // OnHurt fires this publication on every hit, so it has to be published here before any
        // hit arrives.
        HurtArbitrage = events.Publish<HurtArbitrageEventArgs>(HURT_ARBITRAGE, HurtArbitrage);
    }

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);

        events.Consume<EventArgs>("WIGHT_PICKED_UP", OnPickedUp, register);
        events.Consume<HurtEventArgs>("HITPOINTS_RECEIVED", OnHurt, register);
    }

    protected void OnPickedUp(object sender, EventArgs args)
    {
        // Walks every value of the PickupSlot enum, so each attached item is released and told it
        // was lost together with its carrier.
        foreach (PickupHelper.PickupSlot slot in Enum.GetValues(typeof(PickupHelper.PickupSlot)))
        {
            if (!pickups.IsSlotFree(slot))
            {
                GameObject pickup = pickups.Detach(slot);
                pickup.SendMessage("OnLose", Core.gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    protected void OnHurt(object sender, HurtEventArgs args)
    {
        // A disabled component drops the hit completely: no arbitrage event, no hitpoint change,
        // no sound.
        if (!enabled)
        {
            return;
        }

        bool matched = false;
        int delta = 0;
        List<string> hurtActions = new List<string>();

        foreach (var config in hurts)
        {
            if (config.type == args.Type)
            {
                matched = true;
                delta += config.modifier;
                if (!string.IsNullOrEmpty(config.onHurtAction))
                {
                    hurtActions.Add(config.onHurtAction);
                }
            }
        }

        // The category fallback runs only when no exact entry matched. An exact entry with
        // modifier 0 therefore cancels the category damage instead of adding to it.
        if (!matched)
        {
            HurtType category = Hurt.Category(args.Type);
            CategoryHurtConfig config = null;

            // A category without a case here leaves config null, for example a restore hit. The
            // delta stays 0, arbitrage and ChangeHitpoints(0) still happen, and no sound plays.
            switch (category)
            {
                case HurtType.HurtCategory0:
                    config = categories.damage0;
                    break;

                case HurtType.HurtCategory1:
                    config = categories.damage1;
                    break;

                case HurtType.HurtCategory2:
                    config = categories.damage2;
                    break;

                case HurtType.HurtCategory3:
                    config = categories.damage3;
                    break;

                case HurtType.DeadlyDamage:
                    config = categories.deadly;
                    break;
            }

            if (config != null)
            {
                delta += config.modifier;
                if (!string.IsNullOrEmpty(config.onHurtAction))
                {
                    hurtActions.Add(config.onHurtAction);
                }
            }
        }

        // Accepted starts true, so the hit is applied unless some listener calls Reject.
        HurtArbitrageEventArgs arbitrages = new HurtArbitrageEventArgs(args, delta, hurtActions);
        HurtArbitrage.Fire(this, arbitrages);
        if (!arbitrages.Accepted)
        {
            return;
        }

        hitpoints.ChangeHitpoints(delta, args.Sender, args.Type);

        // The effect is spawned only for damage, only when a global prefab is set, and only for
        // the listed relations. Parenting it to Core makes it follow the wight.
        if (delta < 0 && WightGlobal.SharedInstance.hurtInstantiate != null && Relations.Is(Core.gameObject, "Creature", "Tack", "Fly", "Inchworm", "Larva"))
        {
            GameObject instance = (GameObject)Instantiate(WightGlobal.SharedInstance.hurtInstantiate, Core.transform.position, Quaternion.identity);
            instance.transform.parent = Core.transform;
        }

        // The hurt type's name is passed as the sound extension. A delta of exactly 0 plays
        // nothing.
        if (delta < 0)
        {
            sounds.PlayExtended("Hurt", args.Type.ToString());
        }
        else if (delta > 0)
        {
            sounds.PlayExtended("Heal", args.Type.ToString());
        }

        // Actions run after the hitpoint change. Exact-type actions run first in array order; a
        // category action exists only when the fallback was used.
        foreach (string action in hurtActions)
        {
            Core.ExecuteAction(action, this, args.Sender, args.Type);
        }
    }

    [Serializable]
    public class HurtCategories
    {
        /// <summary>
        /// Defaults scale damage by category, from 0 up to -99 for deadly hits. Inspector values
        /// replace them.
        /// </summary>
        public CategoryHurtConfig damage0 = new CategoryHurtConfig(0);
        public CategoryHurtConfig damage1 = new CategoryHurtConfig(-1);
        public CategoryHurtConfig damage2 = new CategoryHurtConfig(-2);
        public CategoryHurtConfig damage3 = new CategoryHurtConfig(-3);
        public CategoryHurtConfig deadly = new CategoryHurtConfig(-99);
    }

    [Serializable]
    public class CategoryHurtConfig
    {
        public int modifier = 0;
        [WightAction]
        public string onHurtAction = null;

        public CategoryHurtConfig() { }
        public CategoryHurtConfig(int modifier)
        {
            this.modifier = modifier;
        }
    }

    [Serializable]
    public class HurtConfig
    {
        public HurtType type = 0;
        public int modifier = 0;
        [WightAction]
        public string onHurtAction = null;
    }

    /// <summary>
    /// The setters are protected, so listeners can only read the result and reject it. Actions is
    /// the same list that OnHurt runs afterwards.
    /// </summary>
    public class HurtArbitrageEventArgs : EventArgs
    {
        public HurtEventArgs HurtEvent
        {
            get;
            protected set;
        }

        public int HitpointsDelta
        {
            get;
            protected set;
        }

        public IEnumerable<string> Actions
        {
            get;
            protected set;
        }

        public bool Accepted
        {
            get;
            protected set;
        }

        public HurtArbitrageEventArgs(HurtEventArgs hurtEvent, int delta, IEnumerable<string> actions)
        {
            HurtEvent = hurtEvent;
            HitpointsDelta = delta;
            Actions = actions;
            Accepted = true;
        }

        /// <summary>
        /// Nothing sets Accepted back to true, so one rejection cancels the hit for all later
        /// listeners.
        /// </summary>
        public void Reject()
        {
            Accepted = false;
        }
    }
}
