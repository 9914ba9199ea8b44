using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Either rewards a number of matching deaths, or with avoidDeath rewards finishing a level with
/// none.
/// </summary>
public class AchievementDeathCause : Achievement
{
    public string wightRelation;
    public HurtType deathHurt;
    public string hurtSenderRelation;
    public string hurtCreatorRelation;
    public bool avoidDeath = true;

    /// <summary>
    /// Number of deaths required before the achievement is achieved. Only considered when avoidDeath is false.
    /// </summary>
    public int counter = 1;


    /// <summary>
    /// Static so that death records outlive this component across level loads and restarts.
    /// </summary>
    private static Dictionary<string, bool> hasDied = new Dictionary<string, bool>();

    protected override void OnEnable()
    {
        if (deathHurt == HurtType.None) {
            Fail("Wight action achievement {0}: No death hurt set.", identifier);
            return;
        }

        base.OnEnable();
    }

    protected override void OnLevelWasLoaded()
    {
        base.OnLevelWasLoaded();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnCanBeAchieved(bool state)
    {
        base.OnCanBeAchieved(state);

        UpdateConsumers(state);
    }

    protected void UpdateConsumers(bool register)
    {
        GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_DEPLETED", OnHitpointsDepleted, register);
        GlobalEvents.Bus.Consume<LoadLevelEventArgs>("WILL_LOAD_LEVEL", OnWillLoadLevel, register);
    }

    /// <summary>
    /// Key combines the relation and hurt name; two instances with equal values share one death
    /// record.
    /// </summary>
    protected string HasDiedKey { get { return wightRelation + deathHurt.ToString("G"); } }

    protected void OnHitpointsDepleted(System.Object sender, HitpointsEventArgs args)
    {
        // Any use or need left?
        if (IsAchieved || !CanBeAchieved) {
            return;
        }

        // If any hurt type, then skip. If there is a hurt type, it must match this instance.
        if (args.HurtType != deathHurt || args.HurtSender == null) {
            return;
        }

        // If a relation is specified, make it must be satisfied.
        if (!String.IsNullOrEmpty(hurtSenderRelation) && !args.HurtSender.gameObject.Is(hurtSenderRelation)) {
            return;
        }

        // If a relation is specified, make it must be satisfied.
        if (!String.IsNullOrEmpty(hurtCreatorRelation)) {
            // Needs to be creatable by some other creature.
            IWasCreated creatable = args.HurtSender as IWasCreated;
            if (creatable == null) {
                return;
            }

            // Make sure the creature has a creator.
            GameObject creator = creatable.GetCreator();
            if (creator == null || !creator.Is(hurtCreatorRelation)) {
                return;
            }
        }

        // If desired wight, needs to be of correct type.
        Component wCmpnt = (Component) sender;
        if (!String.IsNullOrEmpty(wightRelation) && !wCmpnt.gameObject.Is(wightRelation)) {
            return;
        }

        if (!avoidDeath) {
            // counter is reduced on the field itself, so the remaining count is lost when the
            // component is reloaded.
            --counter;
            if (counter <= 0) {
                Achieved();
            }
        } else {
            hasDied[HasDiedKey] = true;
        }
    }

    protected void OnWillLoadLevel(System.Object sender, LoadLevelEventArgs args)
    {
        if (!avoidDeath) {
            return;
        }

        // Only a fresh start with no recorded death rewards; a restart keeps the record, so dying
        // and retrying the level cannot earn it.
        if (args.Trigger == LoadLevelTrigger.StartNew && !hasDied.ContainsKey(HasDiedKey)) {
            Achieved();
        }
        if (args.Trigger != LoadLevelTrigger.Restart) {
            hasDied.Remove(HasDiedKey);
        }
    }
}
