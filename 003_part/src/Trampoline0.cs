/*
 * Bounces non-kinematic, non-trigger rigidbodies that enter its trigger. After a short squash
 * delay it sets their upward speed from their impact speed, clamps it, pushes them sideways away
 * from the centre and kicks the parent body upward. JabberingVisuals toggles the shrinking flag,
 * and Update reads it to squash and restore squashHelper's scale; particles spawn at each phase.
 * Update also slowly raises reverseSpeedFactor back toward its start value, and LateUpdate cancels
 * squashHelper's world rotation while keeping visulas' rotation.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Trampoline0 : MonoBehaviour
{
    public float reverseSpeedFactor = 1.6f;
    public float startReverseSpeedFactor = 1.6f;
    public float treshhold = 5f;
    public float minSpeed = -5f;
    public float minReverseSpeed = 10f;
    public float maxReverseSpeed = 35f;
    private int leftRightSpread = 5;
    private float shrinkTime = 0.2f;
    private float shrinkingStrenght = 0.5f;
    public GameObject myParent;
    public GameObject particles;
    public GameObject particlesSide;
    public GameObject visulas;
    public GameObject squashHelper;
    private bool jumpReady = true;
    private bool ready = true;
    private bool shrinking;

    public void Start()
    {
        // Captures the configured factor as the ceiling that Update recovers toward.
        startReverseSpeedFactor = reverseSpeedFactor;
    }

    public void Update()
    {
        if (shrinking == true)
        {
            // Squashes until the y scale drops to 1 - shrinkTime. Y shrinks at
            // shrinkingStrenght/shrinkTime per second (0.5/0.2 = 2.5), while x grows at half that
            // rate.
            if(squashHelper.transform.localScale.y > 1 - shrinkTime)
            {
                Vector3 scale = squashHelper.transform.localScale;
                scale.x += shrinkingStrenght / 2 / shrinkTime * Time.deltaTime;
                scale.y -= shrinkingStrenght / shrinkTime * Time.deltaTime;
                squashHelper.transform.localScale = scale;
            }
        }
        if (shrinking == false)
        {
            squashHelper.transform.localPosition = Vector3.zero;
        }
        if (shrinking == false)
        {
            // Once released, y grows back at the same rate, and the next block snaps both axes to
            // 1 if this overshoots.
            if(squashHelper.transform.localScale.y < 1)
            {
                Vector3 scale = squashHelper.transform.localScale;
                scale.x -= shrinkingStrenght / 2 / shrinkTime * Time.deltaTime;
                scale.y += shrinkingStrenght / shrinkTime * Time.deltaTime;
                squashHelper.transform.localScale = scale;
            }
        }
        if (shrinking == false)
        {
            if(squashHelper.transform.localScale.y > 1)
            {
                Vector3 scale = squashHelper.transform.localScale;
                scale.x = 1;
                scale.y = 1;
                squashHelper.transform.localScale = scale;
            }
        }
        // Recovers the factor at 0.3 per second until it reaches its start value.
        if(reverseSpeedFactor < startReverseSpeedFactor)
        {
            reverseSpeedFactor += 0.3f * Time.deltaTime;
        }
    }

    public void LateUpdate()
    {
        // Saving and restoring visulas' world rotation stops it from turning along with
        // squashHelper's reset to identity.
        Quaternion originalRotation = visulas.transform.rotation;
        squashHelper.transform.rotation = Quaternion.identity;
        visulas.transform.rotation = originalRotation;
    }

    public IEnumerator OnTriggerEnter(Collider other)
    {
        // Trigger messages also reach disabled components, so this guard keeps a disabled
        // trampoline inert.
        if (!enabled)
            yield break;
        if ((bool) other.rigidbody && !other.rigidbody.isKinematic && !other.isTrigger)
        {
            if(myParent != null)
            {
                // Levels the parent's z rotation to zero before the bounce.
                float angle = 0;
                myParent.transform.eulerAngles = new Vector3(myParent.transform.eulerAngles.x, myParent.transform.eulerAngles.y, angle);
            }
            StartCoroutine(JabberingVisuals());
            // Example: falling at -15 with treshhold 5 and factor 1.6 gives (-15 - 5) * -1.6 = 32
            // upward.
            var reverseSpeed = (other.rigidbody.velocity.y - treshhold) * -reverseSpeedFactor;
            // The speed is computed on impact but applied only after the squash animation, 1.1
            // times shrinkTime later.
            yield return new WaitForSeconds(shrinkTime * 1.1f);
            // Clamps to the range minReverseSpeed to maxReverseSpeed, so even a slow hit leaves at
            // 10 or more.
            reverseSpeed = Mathf.Max(reverseSpeed, minReverseSpeed);
            reverseSpeed = Mathf.Min(reverseSpeed, maxReverseSpeed);
            other.rigidbody.velocity = other.rigidbody.velocity = new Vector3(other.rigidbody.velocity.x, reverseSpeed, other.rigidbody.velocity.z);
            // The sideways impulse is proportional to the horizontal offset from the centre, so
            // off-centre landings are pushed outward.
            other.rigidbody.AddForce(Vector3.right * (other.transform.position.x - transform.position.x) * leftRightSpread, ForceMode.Impulse);
            // jumpReady limits the parent's upward kick to once per 0.5 s, however many bodies
            // land.
            if (jumpReady)
            {
                jumpReady = false;
                myParent.rigidbody.AddForce(Vector3.up * reverseSpeed * 1.5f, ForceMode.Impulse);
                yield return new WaitForSeconds(0.5f);
                jumpReady = true;
            }
        }
    }

    public IEnumerator JabberingVisuals()
    {
        // ready blocks overlapping cycles, so a call during the 2 × shrinkTime cycle does nothing.
        if (ready == true)
        {
            ready = false;
            shrinking = true;
            if(particlesSide != null)
                Instantiate(particlesSide, transform.position + new Vector3(0,0,0), transform.rotation);
            yield return new WaitForSeconds(shrinkTime);
            shrinking = false;
            if(particles != null)
                Instantiate(particles, transform.position + new Vector3(0,0,0), transform.rotation);
            yield return new WaitForSeconds(shrinkTime);
            ready = true;
        }
    }
}
