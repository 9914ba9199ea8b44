/*
 * Achieves when this object itself receives a hurt of the configured type through IHurt,
 * optionally only from a sender matching senderRelation. It returns HurtResponse.None in every
 * case.
 */
using System;

public class AchievementReceiveHurt : Achievement, IHurt
{
    public HurtType achieveOnHurt;
    public string senderRelation;


    protected override void OnEnable()
    {
        if (achieveOnHurt == HurtType.None) {
            Fail("Wight action achievement {0}: No death hurt set.", identifier);
            return;
        }

        base.OnEnable();
    }

    public HurtResponse ReceiveHurt(UnityEngine.MonoBehaviour sender, HurtType hurtType)
    {
        // No IsAchieved check is needed here, because Achieved ignores repeat calls.
        if (hurtType != achieveOnHurt || !CanBeAchieved) {
            return HurtResponse.None;
        }

        if (!String.IsNullOrEmpty(senderRelation) && !sender.gameObject.Is(senderRelation)) {
            return HurtResponse.None;
        }

        Achieved();

        return HurtResponse.None;
    }
}
