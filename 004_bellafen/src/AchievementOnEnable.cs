using UnityEngine;
using System.Collections;

public class AchievementOnEnable : Achievement
{
    protected override void OnEnable()
    {
        base.OnEnable();

        // Simply active the achievement after being enabled. We wait an update before
        //  doing this. This gives the game some time to accomplish any important initialization.
        StartCoroutine(AchieveDelayed());
    }

    protected IEnumerator AchieveDelayed()
    {
        // Waiting one frame gives other objects time to initialise before the achievement is
        // granted.
        yield return null;

        if (!IsAchieved && CanBeAchieved) {
            Achieved();
        }
    }
}
