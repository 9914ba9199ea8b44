/*
 * Picks a target at a fixed interval, then moves toward it, returns to a home beacon, or idles.
 * Normally a candidate must match seeRelations and stand where the summed priority of the beacons
 * around it is zero or more. After a HITPOINTS_CRITICAL event with disableBeaconsOnCritical set,
 * beacons are ignored and the closest related object is taken.
 */
using UnityEngine;

public class BeaconTargetBehaviour : WightBehavior
{
    [Helper]
    protected ProximityHelper proximity;
    [Helper]
    protected TargetHelper targetHelper;

    public NewBeacon[] beacons;
    public float sightRadius = 40f;
    public float targetReconsider = 0.1f;
    public string[] seeRelations = new string[] { "player" };

    public string followAction;

    public NewBeacon homeBase;
    public string returnAction;

    public string idleAction;

    /// <summary>
    /// Starts negative, so the first loaded Update picks a target immediately.
    /// </summary>
    private float lastTargetCheck = -1f;
    private GameObject target;

    public bool disableBeaconsOnCritical;
    public bool beaconsDisabled;

    public BeaconTargetBehaviour() { }

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);
        events.Consume<HitpointsEventArgs>("HITPOINTS_CRITICAL", OnCritical, register);
    }

    protected void OnCritical(object sender, HitpointsEventArgs args)
    {
        if (disableBeaconsOnCritical)
        {
            beaconsDisabled = true;
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    void Update()
    {
        if (!IsLoaded) {
            return;
        }

        lastTargetCheck -= Time.deltaTime;
        if (lastTargetCheck < 0)
        {
            if (beaconsDisabled)
            {
                targetHelper.WalkTo = proximity.FindClosest(sightRadius, seeRelations);
            }
            else
            {
                targetHelper.WalkTo = proximity.FindClosestObject(sightRadius, CalcAttraction);
            }
            // Adding instead of resetting keeps the overshoot: with targetReconsider 0.1 and the
            // timer at -0.02, the next check comes after 0.08 seconds.
            lastTargetCheck += targetReconsider;
        }

        if (targetHelper.WalkTo != null)
        {
            Core.ExecuteAction(followAction, targetHelper.WalkTo.transform.position - Core.transform.position);
        }
        else if (homeBase != null && !homeBase.InBeacon(Core.GetComponent<StrangeObject>()) && homeBase != null)
        {
            Core.ExecuteAction(returnAction, homeBase.transform.position - Core.transform.position);
        }
        else
        {
            Core.ExecuteAction(idleAction);
        }
    }

    /// <summary>
    /// A target inside no beacon scores 0 and is accepted; a target inside beacons with priorities
    /// 1 and -2 scores -1 and is rejected.
    /// </summary>
    protected bool CalcAttraction(StrangeObject target)
    {
        if (!Relations.Is(target.gameObject, seeRelations))
        {
            return false;
        }
        int attraction = 0;
        foreach (NewBeacon beacon in beacons)
        {
            if (beacon == null) continue;
            if (beacon.InBeacon(target))
            {
                attraction += beacon.priority;
            }
        }
        return attraction >= 0;
    }
}
