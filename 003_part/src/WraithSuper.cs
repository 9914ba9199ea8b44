/*
 * Drives a floating enemy that moves like Wraith and can catch a rigidbody entering its trigger. A
 * catch runs as a coroutine: for one second doingPressure makes OnTriggerStay hold the body at the
 * enemy's x, lift it and shrink it. Then its scale is restored, blitzlicht is spawned at it, and
 * catching resumes 0.3 seconds later. Update moves the enemy and fades shemen between
 * shemenVisible and shemenInvisible, following shemenIsVisible, which the catch switches.
 */
using System;
using UnityEngine;

[Serializable]
public class WraithSuper : MonoBehaviour, IHurt
{
    public Transform target;
    public int followradius;
    public float altitude;
    public float distanceToTarget;
    private float mydistanceToTarget;
    private Vector3 realtarget;
    public float movementInterval;
    public int movementForce;
    private float movementIntervalr;
    public GameObject shemen;
    /// <summary>
    /// Blend factor for the shemen material: 0 gives shemenVisible and 1 gives shemenInvisible. It
    /// changes per frame, not per second.
    /// </summary>
    private float lerp;
    public Material shemenVisible;
    public Material shemenInvisible;
    private bool shemenIsVisible;
    public Transform blitzlicht;
    private float objectStartScale;
    private bool doingPressure;
    /// <summary>
    /// Blocks overlapping catches: false from the start of a catch until 0.3 seconds after its
    /// pressure ends.
    /// </summary>
    private bool readyToCatch;
    public int hitPoints;
    public GameObject hurtSound;

    public WraithSuper()
    {
        followradius = 35;
        altitude = 6;
        distanceToTarget = 9;
        movementInterval = 0.2f;
        movementForce = 4000;
        readyToCatch = true;
        hitPoints = 3;
    }

    public virtual void Start()
    {
        if (target == null)
        {
            target = GameObject.Find("Player").transform;
        }
        // Starting at 1 shows shemenInvisible and, with shemenIsVisible false, leaves the x scale
        // alone until a catch lowers lerp.
        lerp = 1;
        shemenIsVisible = false;
    }

    public virtual void Update()
    {
        {
            var localRotation = transform.rotation;
            var xValue = 0;
            localRotation.x = xValue;
            transform.rotation = localRotation;
        }
        {
            var localRotation = transform.rotation;
            var xValue = 0;
            localRotation.y = xValue;
            transform.rotation = localRotation;
        }
        {
            var localRotation = transform.rotation;
            var xValue = 0;
            localRotation.z = xValue;
            transform.rotation = localRotation;
        }
        if (target.position.x >= transform.position.x)
        {
            mydistanceToTarget = distanceToTarget;
        }
        else
        {
            mydistanceToTarget = -distanceToTarget;
        }
        if (movementIntervalr <= movementInterval)
        {
            if ((target.position - transform.position).magnitude <= followradius)
            {
                movementIntervalr += 1 * Time.deltaTime;
                if (movementIntervalr >= movementInterval)
                {
                    Movement();
                }
            }
        }
        // While visible, lerp drops 0.1 per frame, so the fade-in takes about 10 frames, and the x
        // scale is pinned at 1.
        if (shemenIsVisible == true && lerp > 0)
        {
            lerp -= 0.1f;
            {
                var locScale = shemen.transform.localScale;
                var xScale = 1;
                locScale.x = xScale;
                shemen.transform.localScale = locScale;
            }
        }
        else if (shemenIsVisible == false && lerp < 1)
        {
            // After a catch, lerp climbs 0.01 per frame for about 100 frames while the x scale
            // grows 0.05 each frame, from 1 to about 6, until lerp reaches 1.
            lerp += 0.01f;
            {
                var locScale = shemen.transform.localScale;
                var xScale = shemen.transform.localScale.x + 0.05f;
                locScale.x = xScale;
                shemen.transform.localScale = locScale;
            }
        }
        shemen.renderer.material.Lerp(shemenVisible, shemenInvisible, lerp);
    }

    public virtual void Movement()
    {
        realtarget = target.position + new Vector3(mydistanceToTarget, (Mathf.Sin(Time.time * 1) * 3) + altitude, 0);
        rigidbody.AddForce(((realtarget) - (transform.position)).normalized * movementForce * Time.deltaTime);
        // Unlike Wraith, the sideways sine gets a random phase, so its sign and size vary between
        // calls, up to 12 either way.
        rigidbody.AddForce(Vector3.left * (Mathf.Sin((Time.time * 2) + UnityEngine.Random.value - 0.5f) * 12));
        movementIntervalr = 0;
    }

    public virtual System.Collections.IEnumerator OnTriggerEnter(Collider other)
    {
        var isTrue = true;
        if (other.attachedRigidbody && (readyToCatch == isTrue))
        {
            // The x and z scales are stored and restored separately afterwards.
            objectStartScale = other.transform.localScale.z;
            var objectStartScaleX = other.transform.localScale.x;
            // This is set before the first yield, so further trigger entries during this catch are
            // skipped.
            readyToCatch = false;
            hurtSound.audio.Play();
            {
                // The enemy's x velocity becomes 20% of the caught body's, so 5 gives 1.
                var locVel = rigidbody.velocity;
                var xVel = other.attachedRigidbody.velocity.x * 0.2f;
                locVel.x = xVel;
                rigidbody.velocity = locVel;
            }
            shemenIsVisible = true;
            doingPressure = true;
            // During this second OnTriggerStay takes the pressure branch; at 50 physics steps per
            // second the body's x and z scale fall to 0.985^50, about 0.47, and it rises about 5
            // units.
            yield return new WaitForSeconds(1);
            shemenIsVisible = false;
            hurtSound.audio.Stop();
            doingPressure = false;
            {
                // Only scale is restored; the position and velocity changes from the pressure
                // stay.
                var locScale = other.transform.localScale;
                var zScale = objectStartScale;
                locScale.z = zScale;
                other.transform.localScale = locScale;
            }
            {
                var locScale = other.transform.localScale;
                var xScale = objectStartScaleX;
                locScale.x = xScale;
                other.transform.localScale = locScale;
            }
            yield return new WaitForSeconds(0.2f);
            Instantiate(blitzlicht, other.transform.position, transform.rotation);
            yield return new WaitForSeconds(0.1f);
            readyToCatch = true;
        }
    }

    public virtual void OnTriggerStay(Collider other)
    {
        // Kinematic bodies and objects without a rigidbody are left alone.
        if ((other.attachedRigidbody) && !other.attachedRigidbody.isKinematic)
        {
            var isTrue = true;
            if (doingPressure == isTrue)
            {
                {
                    // Each call lifts the body 0.1 and snaps its x to the enemy's, then clears its
                    // x and y velocity so physics does not carry it away.
                    var locPos = other.transform.position;
                    var yPos = other.transform.position.y + 0.1f;
                    locPos.y = yPos;
                    other.transform.position = locPos;
                }
                {
                    var locPos = other.transform.position;
                    var xPos = transform.position.x;
                    locPos.x = xPos;
                    other.transform.position = locPos;
                }
                {
                    var locVel = other.attachedRigidbody.velocity;
                    var xVel = 0;
                    locVel.x = xVel;
                    other.attachedRigidbody.velocity = locVel;
                }
                {
                    var locVel = other.attachedRigidbody.velocity;
                    var yVel = 0;
                    locVel.y = yVel;
                    other.attachedRigidbody.velocity = locVel;
                }
                {
                    // The x and z scale shrink by 1.5% per call; y is kept.
                    var locScale = other.transform.localScale;
                    var zScale = other.transform.localScale.z * 0.985f;
                    locScale.z = zScale;
                    other.transform.localScale = locScale;
                }
                {
                    var locScale = other.transform.localScale;
                    var xScale = other.transform.localScale.x * 0.985f;
                    locScale.x = xScale;
                    other.transform.localScale = locScale;
                }
            }
            else
            {
                // Outside a catch the body is pushed down by 300 and sideways by 250 times the
                // enemy's x velocity, so 2 gives 500.
                other.attachedRigidbody.AddForce(rigidbody.velocity.x * 250, -300, 0);
            }
        }
    }

    public virtual void Hurt()
    {
    }

    public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
    {
        // Every hurt is answered with a default HurtResponse, and no field of the enemy changes.
        return new HurtResponse();
    }
}
