/*
 * A Critter subclass that hovers around a moving anchor (MoveTarget), thrusts toward it at
 * intervals, and fires charged shots at Target. When its own anchor is in use, it switches to
 * whichever of two anchors lies nearer the Target. Anchors without a rigidbody are swept in sine
 * paths around their starting position. The shot timer runs six times faster within 6 units,
 * swells the body in the last second, and then runs the Fire coroutine. ReceiveHurt ignores hits
 * during a short invincibility window and may start Flee. Flee shifts the thrust aim by
 * retreatOffset and blocks shooting for retreatTime.
 */
using System;
using UnityEngine;

[Serializable]
public class Shadfly : Critter
{
    /// <summary>
    /// Alternative anchors; the one nearer the Target is picked each frame while MoveTarget is the
    /// local anchor.
    /// </summary>
    public Transform shadflyTarget1;
    public Transform shadflyTarget2;
    public Vector2 retreatOffset;
    public float retreatTime;
    public GameObject lookAtObject;
    /// <summary>
    /// new hides the inherited members of the same name; code in this class uses these float
    /// fields.
    /// </summary>
    public new float shootradius;
    public new float followradius;
    public GameObject dieInstantiate;
    public float invincibleTime;
    public new float altitude;
    public new float distanceToTarget;
    public new float impulsetime;
    public new float impulsepower;
    public float leftRightVelocity;
    public float leftRightDistance;
    public float upDownVelocity;
    public float upDownDistance;
    public float reloadTime;
    public float wachstumsrate;
    public Rigidbody projectile;
    public Vector2 initialSpeed;
    public float repulsionPower;
    [HideInInspector]
    public bool taken;
    //local Variables
    private float invincibleTimer;
    private Vector3 initialScale;
    private float shootimer;
    private float impulsetimer;
    private int hitpoints;
    private bool retreated;
    private Transform lastShadflyTarget;
    /// <summary>
    /// Where the current anchor stood when it became MoveTarget: the centre of its sine sweep, and
    /// the spot it is put back to on a switch.
    /// </summary>
    private Vector3 shadflyTargetStart;
    private SoundCollection sounds;
    private float baseReloadTime;

    public Shadfly()
    {
        retreatTime = 60;
        shootradius = 20;
        followradius = 35;
        invincibleTime = 0.2f;
        altitude = 6;
        distanceToTarget = 9;
        impulsetime = 0.2f;
        impulsepower = 4000;
        leftRightVelocity = 2;
        leftRightDistance = 2;
        upDownVelocity = 3;
        upDownDistance = 3;
        reloadTime = 4;
        wachstumsrate = 0.4f;
        repulsionPower = 15;
        hitpoints = 2;
        // One sound collection per instance, used by name for "load" and "shoot".
        sounds = new SoundCollection(this);
    }

    public override void Start()
    {
        // shadflyTarget1 wins when both are set; Update may switch later.
        if ((bool)shadflyTarget1)
        {
            localMoveTarget = shadflyTarget1;
        }
        else if ((bool)shadflyTarget2)
        {
            localMoveTarget = shadflyTarget2;
        }
        initialScale = transform.localScale;
        // Absolute time at which hits start to count: spawn time plus 0.2 s by default.
        invincibleTimer = Time.time + invincibleTime;
        baseReloadTime = reloadTime;
        if (lookAtObject == null)
        {
            lookAtObject = gameObject;
        }
        Restart();
    }

    public override void Update()
    {
        if (MoveTarget == localMoveTarget && shadflyTarget1 && shadflyTarget2)
        {
            // The anchor nearer the Target is chosen; equal distances pick shadflyTarget2.
            if (!(Vector3.Distance(Target.position, shadflyTarget1.position) >= Vector3.Distance(Target.position, shadflyTarget2.position)))
            {
                localMoveTarget = shadflyTarget1;
            }
            else
            {
                localMoveTarget = shadflyTarget2;
            }
        }
        if (!(bool)MoveTarget.rigidbody)
        {
            // On a switch, the previous anchor is moved back to its start before the new one's
            // start is recorded, so its position does not drift over repeated sweeps.
            if (lastShadflyTarget != MoveTarget)
            {
                if ((bool)lastShadflyTarget)
                {
                    lastShadflyTarget.position = shadflyTargetStart;
                }
                lastShadflyTarget = MoveTarget;
                shadflyTargetStart = MoveTarget.position;
            }
            Vector3 anchor = MoveTarget.position;
            // The sweep period is 2·(2·distance/velocity); with distance 2 and velocity 2 that is
            // 4 s, with a swing of ±2. The vertical sweep with 3 and 3 is also 4 s, with a swing
            // of ±3.
            anchor.x = shadflyTargetStart.x + Mathf.Sin(Time.time * Mathf.PI / (2 * leftRightDistance / leftRightVelocity)) * leftRightDistance;
            MoveTarget.position = anchor;
            anchor = MoveTarget.position;
            anchor.y = shadflyTargetStart.y + Mathf.Sin(Time.time * Mathf.PI / (2 * upDownDistance / upDownVelocity)) * upDownDistance;
            MoveTarget.position = anchor;
        }
        // Anchors keep moving even without a target or after the game is won; everything below
        // stops.
        if (!HasTarget || IsGameWon)
        {
            return;
        }
        Vector3 scale = transform.localScale;
        // Set from initialScale rather than added to, so the wobble stays within ±0.05 of the
        // starting height.
        scale.y = initialScale.y + Mathf.Sin(Time.time * 6) / 20;
        transform.localScale = scale;
        if (!taken)
        {
            // Squared distance, compared with squared radii below.
            float sqrDistance = (Target.position - transform.position).sqrMagnitude;
            if (!(impulsetimer > impulsetime))
            {
                if (!(sqrDistance > followradius * followradius))
                {
                    impulsetimer += Time.deltaTime;
                    if (!(impulsetimer < impulsetime))
                    {
                        Thrust();
                    }
                }
            }
            Vector3 angles = transform.eulerAngles;
            // Roll made of two sines, staying within ±15 degrees.
            angles.z = Mathf.Sin(Time.time * 2) * 10 + Mathf.Sin(Time.time * 0.6f) * 5;
            transform.eulerAngles = angles;
            // lookAtObject defaults to this object in Start; Fire uses its orientation to aim.
            lookAtObject.transform.LookAt(Target);
            if (!IsGameOver && !retreated && !rigidbody.isKinematic)
            {
                if (!(shootimer > reloadTime))
                {
                    if (!(sqrDistance > shootradius * shootradius))
                    {
                        // Within 6 units (36 squared) the charge runs six times faster: a
                        // reloadTime of 4 takes about 0.67 s instead of 4 s.
                        if (!(sqrDistance > 36))
                        {
                            shootimer += Time.deltaTime * 6;
                        }
                        else
                        {
                            shootimer += Time.deltaTime;
                        }
                        if (!(shootimer < reloadTime - 1))
                        {
                            if (!sounds.IsPlaying("load"))
                            {
                                sounds.Play("load");
                            }
                            // Grows evenly by wachstumsrate (0.4) per second per axis; Restart
                            // returns it to initialScale.
                            transform.localScale += Vector3.one * wachstumsrate * Time.deltaTime;
                        }
                        if (!(shootimer < reloadTime))
                        {
                            sounds.Stop("load");
                            // Fire resets shootimer before its first yield, so the next frame does
                            // not start another shot.
                            this.StartCoroutine_Auto(Fire());
                        }
                    }
                }
            }
        }
    }

    public override void OnCollisionEnter(Collision collision)
    {
        if (!(collision.transform.position.y >= transform.position.y))
        {
            // Impulses, not scaled by frame time, unlike the forces in BansheeOld.
            rigidbody.AddForce(Vector3.up * 6, ForceMode.Impulse);
            rigidbody.AddRelativeForce(Vector3.forward * -6, ForceMode.Impulse);
            if (!(shootimer <= reloadTime - 1))
            {
                shootimer -= 1;
                Restart();
            }
        }
    }

    public override HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
    {
        HurtResponse h;
        // Hits inside the invincibility window are reported as None and do no damage.
        if (!(invincibleTimer <= Time.time))
        {
            h = HurtResponse.None;
        }
        else if (Hurt.Category(type) == Hurt.Somethingisgood)
        {
            h = HurtResponse.None;
        }
        else if (Hurt.Category(type) == Hurt.Somethingisclose)
        {
            // A close-category hurt makes it flee instead of taking damage.
            this.StartCoroutine_Auto(Flee());
            h = HurtResponse.Hurt;
        }
        else
        {
            // Each damaging hit costs 2, so the starting 2 hitpoints reach exactly 0 on the first
            // one and start Die.
            hitpoints = hitpoints - 2;
            if (hitpoints == 0)
            {
                this.StartCoroutine_Auto(Die());
                h = HurtResponse.Dead | HurtResponse.Hurt;
            }
            else
            {
                h = HurtResponse.Hurt;
            }
        }
        return h;
    }

    public override void Restart()
    {
        sounds.Stop("load");
        transform.localScale = initialScale;
		// reloadTime is redrawn up to one second above the base value.
		reloadTime = baseReloadTime + UnityEngine.Random.value;
    }

    public override void Thrust()
    {
        Vector3 aim = MoveTarget.position;
        if (retreated)
        {
            // The Vector2 offset becomes a Vector3 with z = 0, shifting the aim while retreated.
            aim += (Vector3)retreatOffset;
        }
        Vector3 direction = (aim - transform.position).normalized;
        rigidbody.AddForce(direction * impulsepower, ForceMode.Impulse);
        impulsetimer = 0;
    }

    public override System.Collections.IEnumerator Fire()
    {
        Rigidbody instance = (Rigidbody)UnityEngine.Object.Instantiate(projectile, transform.position + new Vector3(0, 0, 0), transform.rotation);
        // The projectile ignores this body's collider for 0.5 s and is re-enabled afterwards only
        // if it still exists.
        Physics.IgnoreCollision(instance.collider, collider);
        // Forward speed initialSpeed.x and upward speed initialSpeed.y ±5 at random, in
        // lookAtObject's frame.
        instance.velocity = lookAtObject.transform.TransformDirection(new Vector3(0, initialSpeed.y + UnityEngine.Random.Range(-5f, 5f), initialSpeed.x));
        rigidbody.AddRelativeForce(Vector3.back * repulsionPower, ForceMode.Impulse);
        sounds.Play("shoot");
        shootimer = 0;
        Restart();
        yield return new WaitForSeconds(0.5f);
        if ((bool)instance)
        {
            Physics.IgnoreCollision(instance.collider, collider, false);
        }
    }

    public override void OnPickup()
    {
        // While taken, Update skips thrusting and shooting; the scale and charge are reset.
        taken = true;
        transform.localScale = initialScale;
        shootimer = 0;
    }

    public override void OnDrop()
    {
        taken = false;
    }

    public override System.Collections.IEnumerator Die()
    {
        yield return new WaitForSeconds(0.05f);
        UnityEngine.Object.Instantiate(dieInstantiate, transform.position, transform.rotation);
        UnityEngine.Object.Destroy(gameObject);
    }

    /// <summary>
    /// Winning the game makes it flee instead of shooting.
    /// </summary>
    protected override void OnGameWon()
    {
        this.StartCoroutine_Auto(Flee());
    }

    /// <summary>
    /// Clears the charge, pushes downward, then after 0.5 s stays retreated for retreatTime (60 s
    /// by default). During that time Thrust aims at the offset point and no shots are charged.
    /// </summary>
    public override System.Collections.IEnumerator Flee()
    {
        shootimer = 0;
        rigidbody.AddForce(Vector3.down * repulsionPower, ForceMode.Impulse);
        yield return new WaitForSeconds(0.5f);
        retreated = true;
        yield return new WaitForSeconds(retreatTime);
        retreated = false;
    }
}
