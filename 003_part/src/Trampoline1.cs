/*
 * Pushes non-kinematic, non-trigger rigidbodies that enter its trigger away from the trampoline's
 * centre, with a term that opposes their current velocity. JabberingVisuals provides a squash-flag
 * and particle cycle, but the trigger handler does not start it.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Trampoline1 : MonoBehaviour
{
    private float reverseSpeedFactor = 4f;
    private float treshhold = 9;
    private float minReverseSpeed = 25;
    private float leftRightSpread = 50f;
    private float shrinkTime = 0.15f;
    private float shrinkingStrenght = 0.3f;
    public GameObject myParent;
    public GameObject particles;
    public GameObject visulas;
    public GameObject squashHelper;
    private bool ready = true;
    private bool shrinking;

    public void Start()
    {
    }

    public void OnTriggerEnter(Collider other)
    {
        if ((bool) other.rigidbody && !other.rigidbody.isKinematic && !other.isTrigger)
        {
            // The centre offset scaled by 5000 is combined with -130 times the velocity. Example:
            // offset (0,1,0) and velocity (0,-10,0) give (0,5000,0) + (0,1300,0) = (0,6300,0), a
            // push straight up.
            Vector3 point_in_space = (other.transform.position - transform.position) * 5000;
            Vector3 velocity_shift = other.rigidbody.velocity * -130;
            Vector3 force_dir = (point_in_space + velocity_shift).normalized;
            // Only the direction is kept, so the impulse size is 5000 * Time.deltaTime and varies
            // with frame time.
            other.rigidbody.AddForce(force_dir * 5000 * Time.deltaTime, ForceMode.Impulse);
        }
    }

    public IEnumerator JabberingVisuals()
    {
        // ready keeps a second call from starting while a 2 × shrinkTime cycle is running.
        if (ready == true)
        {
            ready = false;
            shrinking = true;
            yield return new WaitForSeconds(shrinkTime);
            shrinking = false;
            if(particles != null)
                Instantiate(particles, transform.position + new Vector3(0,0,0), transform.rotation);
            yield return new WaitForSeconds(shrinkTime);
            ready = true;
        }
    }
}
