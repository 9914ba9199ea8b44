/*
 * Sticky bomb: on an impact faster than 20, it freezes in place or onto the struck body, and 5 s
 * later it unparents, spawns explosion and destroys itself.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class hafterExplosiv : MonoBehaviour
	{
	public Transform explosion;

	 public IEnumerator OnCollisionEnter(Collision collision)
	    {
	    Collision opfer = null;
        if(!(collision.relativeVelocity.magnitude <= 20))
            {
            // Slower impacts end the coroutine without waiting.
            if(collision.rigidbody == false)
                {
                rigidbody.isKinematic = true;
                }
            else 
                {
                rigidbody.isKinematic = true;
                collider.isTrigger = true;
                    // A body holding the evilboyhead path counts as the victim, and the bomb is
                    // parented to its bauchB.
                    if(collision.transform.Find("greiferB/bauchB/brustB/halsB/evilboyhead") != null)
                    {
                    opfer = collision;
                    transform.parent = collision.transform.Find("greiferB/bauchB");
                    }
                    else
                    transform.parent = collision.transform;
                }
             yield return new WaitForSeconds(5);
             transform.parent = null;
             Instantiate(explosion,transform.position,transform.rotation);
             if(opfer != null)
                 {
                 // The victim's object is moved to y = -100 when the bomb goes off.
                 Vector3 position = opfer.transform.position;
                 position.y = -100;
                 opfer.transform.position = position;
                 }
             
             Destroy(gameObject);
            }
	    }
	}
