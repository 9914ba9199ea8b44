/*
 * Recycles a falling rigidbody: below y = -2000 it respawns at y = 50 with a random x, and 20 s
 * after each collision it goes non-solid for 5 s.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Fallobst : MonoBehaviour
	{
	// Update is called once per frame
	void Update()
		{
		if(transform.position.y < -2000)
            {
            // Only the x and y speed are cleared, so z velocity carries over; the new x lies in
            // [-20, 20).
            Vector3 velocity = GetComponent<Rigidbody>().velocity;
            velocity.y = 0;
            velocity.x = 0;
            GetComponent<Rigidbody>().velocity = velocity;
            Vector3 position = transform.position;
            position.y = 50;
            position.x = (  Random.value - 0.5f  ) * 40;
            transform.position = position;
            
            }
		}

	 IEnumerator OnCollisionEnter(Collision collision)
		{
		yield return new WaitForSeconds(20);
		GetComponent<Collider>().isTrigger = true;
		gameObject.layer =2;
		yield return new WaitForSeconds(5);
		GetComponent<Collider>().isTrigger = false;
        gameObject.layer = 0;
        }
	}
