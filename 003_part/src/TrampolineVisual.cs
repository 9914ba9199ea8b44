/*
 * Plays a squash-and-stretch on its own transform when a rigidbody without a hinge joint enters
 * its trigger at or above its origin. OnTriggerEnter holds a 0.1 s squash phase, spawns particles,
 * then waits another 0.1 s before allowing the next one. Update reads the shrinking flag each
 * frame to move the scale.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class TrampolineVisual : MonoBehaviour
{
    public GameObject particles;
    private bool ready = true;
    private bool shrinking;
    private float startScale;
    private float shrinkingStrenght = 12f;

    public void Start()
    {
        // Only x is recorded, and the snap-back later applies it to both x and y.
        startScale = transform.localScale.x;
    }

    public void Update()
    {
        if (shrinking == true)
        {
            // Squashes y at 12 per second down to a fixed 3.5, while x widens at 6 per second.
            if(transform.localScale.y > 3.5f)
            {
                Vector3 scale = transform.localScale;
                scale.x += shrinkingStrenght / 2 * Time.deltaTime;
                scale.y -= shrinkingStrenght * Time.deltaTime;
                transform.localScale = scale;
            }
        }
        if (shrinking == false)
        {
            // Once released, y regrows toward a fixed 4. An overshoot above 4 is caught by the
            // next block, which resets both axes to startScale.
            if(transform.localScale.y < 4)
            {
                Vector3 scale = transform.localScale;
                scale.x -= shrinkingStrenght / 2 * Time.deltaTime;
                scale.y += shrinkingStrenght * Time.deltaTime;
                transform.localScale = scale;
            }
        }
        if (shrinking == false)
        {
            if(transform.localScale.y > 4)
            {
                Vector3 scale = transform.localScale;
                scale.x = startScale;
                scale.y = startScale;
                transform.localScale = scale;
            }
        }
    }

    public IEnumerator OnTriggerEnter(Collider other)
    {
        if ((bool)other.rigidbody && other.transform.hingeJoint == null)
        {
            if (!(other.transform.position.y < transform.position.y))
            {
                // ready ignores new hits until the full 0.2 s cycle ends.
                if (ready == true)
                {
                    ready = false;
                    shrinking = true;
                    yield return new WaitForSeconds(0.1f);
                    shrinking = false;
                    if(particles != null)
                        Instantiate(particles, transform.position + new Vector3(0,0,0), transform.rotation);
                    yield return new WaitForSeconds(0.1f);
                    ready = true;
                }
            }
        }
    }
}
