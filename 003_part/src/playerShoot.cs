/*
 * Holding v fires projectile forward and upward in local space with random spin, at most once per
 * reloadTime.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class playerShoot : MonoBehaviour
	{
	public Rigidbody projectile;
	public Rigidbody ich;
	public int initialSpeedH;
	public int initialSpeedW;
	public float reloadTime;
	public int ammoCount;
	private float lastShot;

	public playerShoot()
		{
		reloadTime = 0.5f;
		ammoCount = 20;
		lastShot = -10;
		}


	// Update is called once per frame
	void Update()
		{
		if(Input.GetKey("v"))
		     StartCoroutine(Fire());
		}

	
	public IEnumerator  Fire ()
	    {
	    // Update starts this every frame, and calls within the cooldown end at once; ammoCount is
	    // counted down but not checked here.
	    if(!(Time.time <= reloadTime + lastShot))
	        {

            Rigidbody instantiatedProjectile = (Rigidbody) Instantiate(projectile,transform.position + new Vector3(0,0,0),transform.rotation);
            instantiatedProjectile.velocity = transform.TransformDirection(new Vector3(0,initialSpeedW,initialSpeedH));
	        instantiatedProjectile.AddTorque(-Random.value*300,-Random.value*300, - Random.value*3000);
            Physics.IgnoreCollision(instantiatedProjectile.collider,ich.collider);

            lastShot = Time.time;
            ammoCount--;
            // The shot ignores the ich collider only for its first 0.5 s, so it can leave the
            // shooter and hit it later.
            yield return new WaitForSeconds (0.5f);
            Physics.IgnoreCollision(instantiatedProjectile.collider,ich.collider,false);
	        }
	    }
	}
