/*
 * Achieves when the player's WightCore runs out of hitpoints after an earthquake has started in
 * the current level. The earthquake flag is set by the EARTHQUAKE_START event and cleared on each
 * level load. Both handlers are registered on enable and removed on disable.
 */
using System;

public class AchievementHardLuck : Achievement
{
    // Filtering.

    private bool afterEarthquake;

    protected override void OnEnable()
    {
        base.OnEnable();

        UpdateConsumers(true);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        UpdateConsumers(false);
    }

    protected override void OnLevelWasLoaded()
    {
        base.OnLevelWasLoaded();

        // Clearing the flag here means an earthquake in one level does not carry over to a death
        // in the next.
        afterEarthquake = false;
    }

    private void UpdateConsumers(bool register)
    {
        GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_DEPLETED", OnHitpointsDepleted, register);
        GlobalEvents.Bus.Consume<System.EventArgs>("EARTHQUAKE_START", OnEarthquakeStart, register);
    }

    // Check if the player has died.
    private void OnHitpointsDepleted(System.Object sender, HitpointsEventArgs args)
    {
        WightCore core = sender as WightCore;
        if (core == null) {
            return;
        }

        if (!core.gameObject.Is("Player")) {
            return;
        }

        if (afterEarthquake) {
            Achieved();
        }
    }

    // Check if the earthquake has happened.
    private void OnEarthquakeStart(System.Object sender, EventArgs args)
    {
        afterEarthquake = true;
    }
}
