/*
 * Runs an action when hitpoints drop across a threshold.
 */
using UnityEngine;

public class HitpointsTriggerBehavior : WightBehavior {

    public int hitpointsThreshold;

    [WightAction]
    public string action;

    protected override void UpdateConsumers(bool register) {
        base.UpdateConsumers(register);

        events.Consume<HitpointsEventArgs>(WightEvents.HITPOINTS_DECREASED, OnHitpointsDecreased, register);
    }

    protected void OnHitpointsDecreased(object sender, HitpointsEventArgs args) {
        // Only the crossing counts: old above the threshold and new at or below it. With threshold
        // 10, a drop from 12 to 8 fires, but 8 to 5 and 12 to 11 do not.
        if (!string.IsNullOrEmpty(action) && args.OldHitpoints > hitpointsThreshold && args.NewHitpoints <= hitpointsThreshold) {
            Core.ExecuteAction(action, this);
        }
    }

}
