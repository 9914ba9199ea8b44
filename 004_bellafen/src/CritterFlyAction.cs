/*
 * Each Execute call adds one round of forces to the Core rigidbody and then completes at once. The
 * forces are a capped pull along the context direction, smooth noise, a push away from the look-at
 * target when it is near, altitude correction from a downward raycast, and two alternating hover
 * pulses. The timers, signs and seeds kept in fields carry the behaviour from one call to the
 * next. A separate collision handler adds an impulse away from each new contact.
 */
using UnityEngine;

public class CritterFlyAction: WightAction {

    protected const float groundRayInterval = 0.2f;

    public float targetForceMultiplier = 25f;
    public float maxTargetForce = 200f;
    public float noiseForceMultiplier = 70f;

    public float noiseStrength = 3f;
    public float noiseSpeed = 0.1f;

    public float maxAltitude = 4f;
    public float minAltitude = 2f;
    public float altitudeForce = 20f;

    public float avoidStartDistance = 6f;
    public float avoidFullForceDistance = 3f;
    public float avoidUpForce = 40f;
    public float avoidBackForce = 40f;

    public bool changeSideWhenBelow = false;
    
    [Helper]
    protected LayerHelper layers;
    [Helper]
    protected TargetHelper targets;

    public float collisionAvoidImpulse = 20f;

    public float hover1Force = 40f;
    public float hover1Duration = 0.2f;
    public float hover2Force = 10f;
    public float hover2Duration = 1f;
    public float hoverDownFactor = 1f;

    protected float lastImpulse;
    protected float lastGroundRay;

    protected float directionStartTime;
    protected float lastDirection;

    protected float approachSign = 0;

    protected float hover1Time;
    protected float hover2Time;
    protected int hover1Sign = 1;
    protected int hover2Sign = 1;

    /// <summary>
    /// Drawn once in Start and passed to SmoothRandom with the noise speed to build the noise
    /// vector.
    /// </summary>
    private float randomSeedX;
    private float randomSeedY;

    public CritterFlyAction () {
        contextType = typeof (TargetWightActionContext);
    }

    protected override void Start ()
    {
        base.Start ();

        randomSeedX = Random.value;
        randomSeedY = Random.value;
    }

    protected override void UpdateConsumers (bool register)
    {
        base.UpdateConsumers (register);

        // Adds or removes the collision handler depending on register, so it follows the same
        // registration as the base consumers.
        events.Consume<CollisionEventArgs> (WightEvents.COLLISION_ENTER, CollisionEnter, register);
    }

    protected void CollisionEnter (object sender, CollisionEventArgs args) {

        // A zero impulse turns the push-back off entirely.
        if(collisionAvoidImpulse == 0) {
            return;
        }

        // interpolate towards average contract point for smoothing even with
        // many contact points
        Vector3 point = args.Collision.AverageContactPoint();

        Vector3 dir = (point - Core.transform.position).normalized;

        // dir is a unit vector, so the impulse always has size collisionAvoidImpulse, however many
        // contacts there are or how deep they go.
        Core.rigidbody.AddForce(
            dir * -collisionAvoidImpulse,
            ForceMode.Impulse);
    }

    public override void Execute (WightActionContext context)
    {
        base.Execute (context);

        var tcontext = context as TargetWightActionContext;

        // move towards target
        Vector3 direction = tcontext.Direction * targetForceMultiplier;
        // Caps the pull toward the target: a direction of (10,0,0) times 25 gives 250, which
        // exceeds 200 and is rescaled to length 200.
        if(direction.sqrMagnitude > maxTargetForce * maxTargetForce) {
            direction = direction.normalized * maxTargetForce;
        }
        Core.rigidbody.AddForce(direction, ForceMode.Force);

        // random noise
        Vector3 noise = SmoothRandom.GetVector2(noiseSpeed * noiseStrength, randomSeedX, randomSeedY) * noiseForceMultiplier;
        Core.rigidbody.AddForce(noise, ForceMode.Force);

        // don't get in front of player
        if(avoidStartDistance > 0.1f && targets.LookAt != null) {

            // Keeps the full-force distance inside the start distance: a start of 6 and full of 8
            // become 6 and 5.9. This overwrites the public field.
            if(avoidFullForceDistance > avoidStartDistance) {
                avoidFullForceDistance = avoidStartDistance - 0.1f;
            }

            // avoid player
            Vector3 targetDirection = targets.LookAt.transform.position - Core.transform.position;

            // Records when the target changes horizontal side, so that the check further down can
            // hold back avoidance for 0.5 seconds after each change.
            if(lastDirection != Mathf.Sign(targetDirection.x)) {
                directionStartTime = Time.time;
                lastDirection = Mathf.Sign(targetDirection.x);
            }

            if(targetDirection.sqrMagnitude < avoidStartDistance * avoidStartDistance) {

                // Pushes horizontally away from the target: a target to the right (positive x)
                // gives -1, so back points left.
                float sign = -Mathf.Sign(targetDirection.x);
                if(changeSideWhenBelow && targetDirection.y > 0) {

                    // remember which way to go to evade and keep it until
                    // we get above again
                    if(approachSign == 0) {
                        // When the target is above, the first call flips the side and stores it,
                        // and later calls reuse it until the critter leaves the zone or stops
                        // being below.
                        sign = approachSign = -sign;
                    } else {
                        sign = approachSign;
                    }

                } else {
                    approachSign = 0;
                }

                // Strength is 0 at the start distance and 1 at the full-force distance or closer,
                // then squared: with 6 and 3, a distance of 4.5 gives 0.5, then 0.25.
                float strength = Mathf.InverseLerp(avoidStartDistance, avoidFullForceDistance, targetDirection.magnitude);
                strength *= strength;

                Vector3 up = Vector3.up * avoidUpForce * strength;
                Vector3 back = Vector3.right * avoidBackForce * sign * strength;

                Debug.DrawLine(Core.transform.position, Core.transform.position + (up * 0.01f));
                Debug.DrawLine(Core.transform.position, Core.transform.position - (back * 0.01f));

                // avoid longer force application at direction changes
                if(Time.time - directionStartTime > 0.5f) {
                    Core.rigidbody.AddForce(up + back, ForceMode.Force);
                }
            } else {
                approachSign = 0;
            }
        }

        // make sure heights are valid
        if(maxAltitude < minAltitude) {
            // Forces the maximum altitude above the minimum, and this overwrites the field.
            maxAltitude = minAltitude + 0.1f;
        }

        // maintain min/max heights
		if(maxAltitude > 0f && minAltitude > 0f) {

            float dist = maxAltitude * Core.transform.lossyScale.y;
            // The ray length scales with the lossy y scale. The ray tilts toward the horizontal
            // velocity: a velocity x of 10 clamps to 0.5, which gives a sideways part of 0.25.
            Ray bottomRay = new Ray(Core.transform.position, Vector3.down + Vector3.right * Mathf.Clamp(Core.rigidbody.velocity.x / 20, -1, 1) * 0.5f);
			RaycastHit bottomHit;
            
            if(Physics.Raycast(bottomRay, out bottomHit, dist, layers.DefaultCollisionMask)) {
                // Zero at the maximum altitude and 1 at the minimum or lower: with a maximum of 4,
                // a minimum of 2, scale 1 and a hit at 3, it gives 0.5 squared, which is 0.25.
                float strength = Mathf.InverseLerp(maxAltitude * Core.transform.lossyScale.y, minAltitude * Core.transform.lossyScale.y, bottomHit.distance);
                strength *= strength;
                // Reads targets.LookAt only when one is assigned.
                if(targets.LookAt != null && Mathf.Sign(targets.LookAt.transform.position.x - Core.transform.position.x) == Mathf.Sign(bottomHit.normal.x)) {
                    // When the target lies on the side the surface normal leans toward, the push
                    // follows the normal. Otherwise it goes halfway between up and the normal.
                    Core.rigidbody.AddForce(bottomHit.normal * strength * altitudeForce, ForceMode.Force);
                } else {
                    Core.rigidbody.AddForce(Vector3.Slerp(Vector3.up, bottomHit.normal, 0.5f) * strength * altitudeForce, ForceMode.Force);
                }
            }
        }

        // Hover
        if(hover1Force > 0 && hover1Duration > 0) {
            // Flips direction every hover1Duration seconds. Since hover1Time starts at 0 and
            // hover1Sign at 1, the first flip makes the first phase downward.
            if(hover1Time + hover1Duration < Time.time) {
                hover1Time = Time.time;
                hover1Sign = -hover1Sign;
            }
            
            Vector3 force = Vector3.up * hover1Sign * hover1Force;
            // Only downward phases are scaled, so a factor of 1 keeps the oscillation symmetric.
            if(hover1Sign == -1) {
                force *= hoverDownFactor;
            }
            
            Core.rigidbody.AddForce(force, ForceMode.Force);
        }
        // A second oscillation with its own timer and sign, added on top of the first.
        if(hover2Force > 0 && hover2Duration > 0) {
            if(hover2Time + hover2Duration < Time.time) {
                hover2Time = Time.time;
                hover2Sign = -hover2Sign;
            }
            
            Vector3 force = Vector3.up * hover2Sign * hover2Force;
            if(hover2Sign == -1) {
                force *= hoverDownFactor;
            }

            Core.rigidbody.AddForce(force, ForceMode.Force);
        }

        Complete(context);
    }
}
