/*
 * Achieves once every object in targets has been destroyed or deactivated, pruning the list each
 * frame while the achievement is available. A missing or empty list disables the component on
 * enable.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementPickupAll : Achievement
{
    public List<GameObject> targets;

    protected override void OnEnable()
    {
        if (targets == null || targets.Count == 0) {
            Fail("Wight action achievement {0}: No targets set.", identifier);
            return;
        }
        base.OnEnable();
    }

    protected void Update()
    {
        if (!CanBeAchieved || IsAchieved) {
            return;
        }

        // Remove targets not present. When all gone, we're done.
        targets.RemoveAll(r => r == null || !r.activeInHierarchy);
        // The list is pruned in place, so an object deactivated once stays counted even if it is
        // reactivated later.
        if (targets.Count == 0) {
            Achieved();
        }
    }
}
