/*
 * Chooses each frame between idling, moving away from beacons and following the target, based on a
 * summed beacon priority at the wight's position. CalcAttraction supplies the raw score, Update
 * smooths it into averageAttraction, and GetPushBeaconAvoidForce supplies the escape direction.
 */
using UnityEngine;
using System;

public class BeaconMovementBehaviour : WightBehavior
{
    [Helper]
    protected TargetHelper targetHelper;

    public NewBeacon[] beacons;
    public float averageAttraction;

    public string followAction;
    public string idleAction;
    public string avoidAction;

    public BeaconMovementBehaviour() { }

    protected override void Start()
    {
        base.Start();
    }

    void Update() {

        if (!IsLoaded) {
            return;
        }

        int attraction = CalcAttraction();

        // Exponential smoothing: starting from 0, an attraction of 1 with deltaTime 0.02 gives
        // 0.02, which is still inside the idle band.
        averageAttraction = averageAttraction * (1-Time.deltaTime) + attraction * Time.deltaTime;

        // Idling wins while the smoothed value lies strictly between -0.5 and 0.5; only outside
        // that band does a raw score of -1 or lower trigger avoidance.
        if ( -0.5f < averageAttraction && averageAttraction < 0.5)
        {
            Core.ExecuteAction(idleAction);
        }
        else if (attraction <= -0.5f)
        {
            Core.ExecuteAction(avoidAction, GetPushBeaconAvoidForce());
        }
        else if (targetHelper.WalkTo == null)
        {
            Core.ExecuteAction(idleAction);
        }
        else
        {
            Core.ExecuteAction(followAction, targetHelper.WalkTo.transform.position - Core.transform.position);
        }
    }

    protected Vector3 GetPushBeaconAvoidForce()
    {
        Vector3 avoidForce = new Vector3(0, 0, 0);
        foreach (NewBeacon beacon in beacons)
        {
            if (beacon == null) continue;
            Vector3 distance = beacon.transform.position - Core.transform.position;
            // Each beacon adds its offset times its squared distance times its strength at the
            // wight, and the negated normalized total points away from that weighted sum.
            avoidForce += ( distance * (float)Math.Pow(distance.magnitude,2)) * beacon.InBeaconStrength(Core.gameObject.transform.position);
        }
        return -avoidForce.normalized;
    }

    protected int CalcAttraction()
    {
        int attraction = 0;
        int inBeacons = 0;
        foreach (NewBeacon beacon in beacons)
        {
            if (beacon == null) continue;
            Vector3 distToTarget = targetHelper.WalkTo != null ? targetHelper.WalkTo.transform.position - Core.transform.position : Vector3.zero;
            if (beacon.InBeacon(Core.gameObject.transform.position))
            {
                attraction += beacon.priority;
                inBeacons++;
            }
            else if (beacon.InBeacon(Core.gameObject.transform.position + distToTarget.normalized))
            {
                inBeacons++;
            }
        }
        // Being neither inside any beacon nor one unit toward the target from one counts as
        // attraction 1, so on open ground the wight follows. A beacon just ahead counts in
        // inBeacons without adding its priority, which can give 0.
        if (inBeacons == 0) return 1;
        return attraction;
    }
}
