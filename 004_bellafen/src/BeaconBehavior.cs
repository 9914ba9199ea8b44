/*
 * Drives a wight with a three-state machine tied to beacons. Each FixedUpdate calls Think to
 * update the state, then executes one named action: followAction toward the target, returnAction
 * toward the nearest pull beacon, or idleAction. A target counts as visible only inside the
 * maxDistance of some pull beacon and outside the maxDistance of every push beacon, so the beacons
 * fence off where the wight will chase.
 */
using UnityEngine;
using System;

public class BeaconBehavior : WightBehavior
{
    [Helper]
    protected ProximityHelper proximity;
    [Helper]
    protected TargetHelper targetHelper;

    public Beacon[] pullBeacons;
    public Beacon[] pushBeacons;
    public float viewRange = 100;

    public string followAction;
    public string returnAction;
    public string idleAction;

    public enum moveState
    {
        goTarget,
        goBeacon,
        idle
    }

    /// <summary>
    /// Starts in goBeacon, so a freshly loaded wight first heads for its nearest pull beacon.
    /// </summary>
    private moveState movementState = moveState.goBeacon;


	public BeaconBehavior()
	{
	}

    protected void FixedUpdate()
    {
        if(!IsLoaded)
        {
            return;
        }

        // Think runs before the switch, so the action executed in this step already reflects any
        // state change made from the current positions.
        Think();

        switch (movementState)
        {
            case moveState.goTarget:
                Core.ExecuteAction(followAction, targetHelper.WalkTo.transform.position - Core.transform.position);
                break;
            case moveState.goBeacon:
                Core.ExecuteAction(returnAction, GetNextPullBeacon().transform.position - Core.transform.position);
                break;
            case moveState.idle:
                Core.ExecuteAction(idleAction);
                break;
        }

    }


    /// <summary>
    /// goTarget falls back to goBeacon, or to idle when no pull beacon is left, once the target is
    /// gone or leaves the visible zone; goBeacon becomes idle inside a pull beacon's bestDistance;
    /// goBeacon and idle both switch to goTarget when a visible target exists.
    /// </summary>
    protected void Think()
    {
        switch (movementState)
        {
            case moveState.goTarget:
                if (targetHelper.WalkTo == null || !IsVisible(targetHelper.WalkTo.transform.position))
                {
                    if (GetNextPullBeacon() != null)
                    {
                        movementState = moveState.goBeacon;
                    }
                    else
                    {
                        movementState = moveState.idle;
                    }
                }
                break;

            case moveState.goBeacon:
                if(InPullBeaconsBestDistance(Core.transform.position))
                {
                    movementState = moveState.idle;
                }
                // Falls through to the idle check, so a visible target interrupts the trip home in
                // the same call even if no beacon has been reached yet.
                goto case moveState.idle;

            case moveState.idle:
                if (targetHelper.WalkTo != null && IsVisible(targetHelper.WalkTo.transform.position))
                {
                    movementState = moveState.goTarget;
                }
                break;


        }
    }

    /// <summary>
    /// Compares squared distances to avoid a square root: with maxDistance 10 and a point 8 away,
    /// 100 &gt; 64 gives true, and a point exactly on the radius counts as outside. Null slots are
    /// skipped, and an empty array gives false.
    /// </summary>
    protected virtual bool InPullBeaconsMaxDistance(Vector3 pos)
    {
        if (pullBeacons.Length == 0) return false;

        for (int i=0; i<pullBeacons.Length; i++)
        {
            if (pullBeacons[i] == null) continue;
            float dist = (pullBeacons[i].transform.position - pos).sqrMagnitude;
            float max = pullBeacons[i].GetComponent<Beacon>().maxDistance;
            if (Math.Pow(max,2) > dist)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same test with bestDistance, which serves as the arrival radius while returning.
    /// </summary>
    protected virtual bool InPullBeaconsBestDistance(Vector3 pos)
    {
        if (pullBeacons.Length == 0) return false;

        for (int i = 0; i < pullBeacons.Length; i++)
        {
            if (pullBeacons[i] == null) continue;
            float dist = (pullBeacons[i].transform.position - pos).sqrMagnitude;
            float max = pullBeacons[i].GetComponent<Beacon>().bestDistance;
            if (Math.Pow(max, 2) > dist)
            {
                return true;
            }
        }
        return false;
    }

    protected virtual bool InPushBeaconsMaxDistance(Vector3 pos)
    {
        if (pushBeacons.Length == 0) return false;

        for (int i = 0; i < pushBeacons.Length; i++)
        {
            if (pushBeacons[i] == null) continue;
            float dist = (pushBeacons[i].transform.position - pos).sqrMagnitude;
            float max = pushBeacons[i].GetComponent<Beacon>().maxDistance;
            if (Math.Pow(max, 2) > dist)
            {
                return true;
            }
        }
        return false;
    }

    protected virtual bool IsVisible(StrangeObject so)
    {
        return IsVisible(so.transform.position);
    }

    protected virtual bool IsVisible(Vector3 pos)
    {
        // With no pull beacon in range, a point is not visible however close it is; a push beacon
        // covering it vetoes visibility even inside a pull zone.
        return (InPullBeaconsMaxDistance(pos) && !InPushBeaconsMaxDistance(pos));
    }

    /// <summary>
    /// Scans the array for the non-null pull beacon nearest the wight by squared distance, and
    /// returns null when the array is empty or every slot is null.
    /// </summary>
    protected Beacon GetNextPullBeacon()
    {
        float lastDist = float.PositiveInfinity;
        Beacon lastBeacon = null;
        for (int i = 0; i < pullBeacons.Length; i++)
        {
            if (pullBeacons[i] == null) continue;
            float dist = (pullBeacons[i].transform.position - Core.transform.position).sqrMagnitude;
            if (dist < lastDist)
            {
                lastBeacon = pullBeacons[i];
                lastDist = dist;
            }
        }
        return lastBeacon;
    }
}
