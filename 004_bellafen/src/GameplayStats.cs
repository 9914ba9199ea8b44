/*
 * Listens for hitpoint and level-load events on GlobalEvents.Bus and forwards them to registered
 * IGameplayStatsConsumer objects, while tracking the current level, its start time and player
 * deaths. OnEnable subscribes and OnDisable unsubscribes through the same UpdateConsumers call.
 * WILL_LOAD_LEVEL reports the finished level from the tracked values; HAS_LOADED_LEVEL then
 * reports the new level and resets the time and death count.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameplayStats : MonoBehaviour
{
    /// <summary>
    /// Duplicates are allowed: a consumer registered twice receives each event twice, and
    /// RemoveConsumer removes one entry.
    /// </summary>
    private List<IGameplayStatsConsumer> consumers = new List<IGameplayStatsConsumer>();

    /// <summary>
    /// Not set in OnEnable, so until HAS_LOADED_LEVEL arrives the level time is measured from zero.
    /// </summary>
    private float levelStartTime;
    private string currentLevelName;
    private int currentLevelIndex;
    private int deathCount;

    public void RegisterConsumer(IGameplayStatsConsumer consumer)
    {
        if(consumer == null)
        {
            return;
        }

        if(consumers == null)
        {
            consumers = new List<IGameplayStatsConsumer>();
        }
        consumers.Add(consumer);
    }

    public void RemoveConsumer(IGameplayStatsConsumer consumer)
    {
        if(consumer == null || consumers == null)
        {
            return;
        }

        consumers.Remove(consumer);
    }

    private void OnEnable()
    {
        UpdateConsumers(true);

        // Taken from the loaded scene so a level end can be reported even if no HAS_LOADED_LEVEL
        // event was seen.
        currentLevelName = Application.loadedLevelName;
        currentLevelIndex = Application.loadedLevel;
    }

    private void OnDisable()
    {
        UpdateConsumers(false);
    }

    /// <summary>
    /// The register flag chooses subscribe or unsubscribe, so the same five events are always added
    /// and removed together.
    /// </summary>
    private void UpdateConsumers(bool register)
    {
        GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_DEPLETED", OnHitpointsDepleted, register);
        GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_INCREASED", OnHitpointsIncreased, register);
        GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_DECREASED", OnHitpointsDecreased, register);

        GlobalEvents.Bus.Consume<LoadLevelEventArgs>("WILL_LOAD_LEVEL", OnWillLoadLevel, register);
        GlobalEvents.Bus.Consume<LoadLevelEventArgs>("HAS_LOADED_LEVEL", OnHasLoadedLevel, register);
    }

    private void OnHitpointsDepleted(object sender, HitpointsEventArgs args)
    {
        var core = sender as WightCore;
        if(core == null)
        {
            return; // Unknown emitter
        }

        foreach(var consumer in consumers)
        {
            // delta is new minus old hitpoints, so losses are negative: dropping from 10 to 0
            // gives -10.
            consumer.OnDeath(core, args.HurtSender, args.HurtType, args.NewHitpoints - args.OldHitpoints, core.transform.position);
        }

        // Deaths of every WightCore are reported, but only those related to Player raise
        // deathCount.
        if(Relations.Is(core.gameObject, "Player"))
        {
            deathCount++;
        }
    }

    private void OnHitpointsIncreased(object sender, HitpointsEventArgs args)
    {
        var core = sender as WightCore;
        if(core == null)
        {
            return; // Unknown emitter
        }

        foreach(var consumer in consumers)
        {
            // Healing is reported through OnHurt with a positive delta, e.g. 3 to 5 gives 2.
            consumer.OnHurt(core, args.HurtSender, args.HurtType, args.NewHitpoints - args.OldHitpoints, core.transform.position);
        }
    }

    private void OnHitpointsDecreased(object sender, HitpointsEventArgs args)
    {
        var core = sender as WightCore;
        if(core == null)
        {
            return; // Unknown emitter
        }

        foreach(var consumer in consumers)
        {
            consumer.OnHurt(core, args.HurtSender, args.HurtType, args.NewHitpoints - args.OldHitpoints, core.transform.position);
        }
    }

    private void OnWillLoadLevel(object sender, LoadLevelEventArgs args)
    {
        foreach(var consumer in consumers)
        {
            // Level time is Time.time minus levelStartTime, e.g. 95.5 - 20 gives 75.5 seconds.
            consumer.OnLevelEnd(currentLevelIndex, currentLevelName, Time.time - levelStartTime, args.Trigger, deathCount);
        }
    }

    private void OnHasLoadedLevel(object sender, LoadLevelEventArgs args)
    {
        foreach(var consumer in consumers)
        {
            consumer.OnLevelStart(args.LevelNumber, args.LevelName);
        }

        // Updated after consumers are notified; consumers get the new level from args, not from
        // these fields.
        currentLevelIndex = args.LevelNumber;
        currentLevelName = args.LevelName;
        levelStartTime = Time.time;
        deathCount = 0;
    }
}
