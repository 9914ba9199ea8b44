/*
 * Keeps TargetHelper.WalkTo set to a nearby object that lies within ranges that depend on
 * direction. A single proximity request is registered at the largest of the four sight distances,
 * and ProcessProximity narrows each report by where the object lies relative to the wight. A
 * target is held for targetLooseTime after it was last confirmed, then FixedUpdate clears it.
 * Update registers again when the radius or the relations array changes, and disabling cancels the
 * request and drops the target.
 */
using UnityEngine;

public class FindTargetBehaviour : WightBehavior
{
	[Helper]
    protected TargetHelper target;
    [Helper]
	protected ProximityHelper proximity;
    [Helper]
    protected SpatialHelper spatial;

    public float sightFront = 40f;
    public float sightBack = 40f;
    public float sightAbove = 40f;
    public float sightBelow = 40f;
    public float targetLooseTime = 2;

    public string[] seeRelations = new string[] { "player" };

    protected bool isRegistered;

    /// <summary>
    /// Stored because cancelling must pass the radius used at registration, even after the sight
    /// fields have changed.
    /// </summary>
    protected float registeredSightRadius;
    protected string[] registeredSeeRelations;

    protected float targetFoundTime;

    protected float BiggestSightRadius
    {
        get
        {
            return Mathf.Max(Mathf.Max(Mathf.Max(sightFront, sightBack), sightAbove), sightBelow);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The first registration happens in Initialize; this path registers again after a disable,
        // and isRegistered prevents a double registration.
        if(IsInitialized)
        {
            RegisterRequest();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        CancelRequest();
        target.WalkTo = null;
    }

    public override void Initialize()
    {
        base.Initialize();
        RegisterRequest();
    }

    protected void RegisterRequest()
    {
        if (!isRegistered)
        {
            isRegistered = true;
            registeredSightRadius = BiggestSightRadius;
            registeredSeeRelations = seeRelations;
            proximity.RequestProximity(ProcessProximity, registeredSightRadius, registeredSeeRelations);
        }
    }

    protected void CancelRequest()
    {
        if (isRegistered)
        {
            isRegistered = false;
            proximity.CancelProximityRequest(ProcessProximity, registeredSightRadius);
        }
    }

    /// <summary>
    /// The first entry in the reported array that lies within the range for its direction becomes
    /// the target and refreshes targetFoundTime, and later entries are ignored. Locations other
    /// than Front, Behind and Above use sightBelow.
    /// </summary>
    protected void ProcessProximity(ProximityHelper.NearObject[] near)
    {
        foreach (ProximityHelper.NearObject o in near)
        {
            SpatialHelper.Location loc = spatial.LocationOf(o.transform);
            float max;
            if (loc == SpatialHelper.Location.Front)
            {
                max = sightFront;
            }
            else if (loc == SpatialHelper.Location.Behind)
            {
                max = sightBack;
            }
            else if (loc == SpatialHelper.Location.Above)
            {
                max = sightAbove;
            }
            else
            {
                max = sightBelow;
            }
            if (o.sqrDistance <= max * max)
            {
                if (target.WalkTo != o.transform.gameObject)
                {
                    target.WalkTo = o.transform.gameObject;
                }
                targetFoundTime = Time.time;
                return;
            }
        }
    }


    protected void FixedUpdate()
    {
        // Time + 0.0001 will give us room for floating point error
        // So the target will be removed 2.0001f seconds after it was
        // found instead of 1.999999993948f or something.
        if (target.WalkTo != null && targetFoundTime + targetLooseTime + 0.0001 < Time.time)
        {
            target.WalkTo = null;
        }
    }

    protected void Update()
    {
        if(!IsInitialized)
        {
            return;
        }
        if (isRegistered)
        {
            // The relations test compares array references, so only assigning a new array triggers
            // a new registration; editing its elements in place does not.
            if (registeredSightRadius != BiggestSightRadius || registeredSeeRelations != seeRelations)
            {
                CancelRequest();
                RegisterRequest();
            }
        }
    }
}
