/*
 * Bounces non-kinematic rigidbodies that enter its trigger at or above its own origin height. It
 * levels and lifts the optional parent, then sets the body's vertical speed from its impact speed
 * with a floor, and adds a sideways push away from the centre.
 */
using System;
using UnityEngine;

[Serializable]
public class TrampolineJumpForce : MonoBehaviour
{
    private float reverseSpeedFactor = 3.8f;
    private float treshhold = 9;
    private float minReverseSpeed = 25;
    private int leftRightSpread = 20;
    public GameObject myParent;

    public void Start()
    {
    }

    public void Update()
    {
    }

    public void OnTriggerEnter(Collider other)
    {
        if ((bool) other.rigidbody && !other.rigidbody.isKinematic)
        {
            // Bodies below the trampoline's origin are ignored, so hits from underneath do not
            // bounce.
            if (!(other.transform.position.y < transform.position.y))
            {
                if (myParent != null)
                {
                    float angle = 0;
                    myParent.transform.eulerAngles = new Vector3(myParent.transform.eulerAngles.x, myParent.transform.eulerAngles.y, angle);
                    myParent.rigidbody.AddForce(Vector3.up * 20, ForceMode.Impulse);
                }
                // Example: velocity.y -20 gives (-20 + 9) * -3.8 = 41.8. Velocity.y -5 gives
                // -15.2, which the next line raises to minReverseSpeed, 25.
                var reverseSpeed = (other.rigidbody.velocity.y + treshhold) * -reverseSpeedFactor;
                var reverseSpeedMax = Mathf.Max(reverseSpeed, minReverseSpeed);
                other.rigidbody.velocity = other.rigidbody.velocity = new Vector3(other.rigidbody.velocity.x, reverseSpeedMax, other.rigidbody.velocity.z);
                // Bodies landing further from the centre along x get a proportionally larger
                // outward impulse.
                other.rigidbody.AddForce(Vector3.right * (other.transform.position.x - transform.position.x) * leftRightSpread, ForceMode.Impulse);
            }
        }
    }
}
