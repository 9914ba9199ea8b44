/*
 * Achieves when the referenced target is destroyed within timeLimit seconds of the level load; the
 * default infinite limit accepts any time.
 */
using UnityEngine;

public class AchievementTargetDestroyed : Achievement
{
    public GameObject target;
    public float timeLimit = float.PositiveInfinity;


    protected override void OnEnable()
    {
        base.OnEnable();

        if (target == null) {
            Fail("Target destroyed achievement {0}: No target set or already destroyed.", identifier);
        }
    }

    protected void Update()
    {
        // Unity's overloaded null check makes target == null true once the object has been
        // destroyed.
        if (!IsAchieved && CanBeAchieved && target == null && Time.timeSinceLevelLoad <= timeLimit) {
            Achieved();
        }
    }
}
