/*
 * Launcher that spits a samen body and two projectile bodies from this position, backward and
 * downward in local space; it fires once on start, then refires itself every 5 s while ammo lasts,
 * and the m key also fires.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class erbrechen : MonoBehaviour
	{
	public Rigidbody projectile;
public Rigidbody samen;
	public Rigidbody ich;
	public int initialSpeedH;
public int initialSpeedW;
	public float reloadTime;
	public int ammoCount;
	private float lastShot;

	public erbrechen()
		{
		reloadTime = 0.5f;
		ammoCount = 20;
		lastShot = -10;
		}

	// Use this for initialization
	void Start()
		{
		Fire();
		}

	// Update is called once per frame
	void Update()
		{

		if(Input.GetKey("m"))
		     Fire();
		}
	
	public IEnumerator  Reload ()
	    {
        yield return new WaitForSeconds(5);
        Fire();
	    }
	
	public void  Fire ()
	    {

        // Fires only when more than reloadTime has passed since the last shot and ammo remains;
        // lastShot = -10 lets the first shot through.
        if(!(Time.time <= reloadTime + lastShot) && ammoCount>0)
	        {

            Rigidbody instantiatedSamen = (Rigidbody) Instantiate(samen,transform.position + new Vector3(0,0,0),transform.rotation);
            Rigidbody instantiatedProjectile = (Rigidbody) Instantiate(projectile,transform.position + new Vector3(0,0,0),transform.rotation);
     Rigidbody ichProjectile = (Rigidbody) Instantiate(projectile,transform.position + new Vector3(0,0,0),transform.rotation);
            instantiatedSamen.velocity = transform.TransformDirection(new Vector3(0,-initialSpeedW,-initialSpeedH));
            // The two projectile copies each get an extra 5, one downward and one backward, so the
            // three bodies separate.
            instantiatedProjectile.velocity = transform.TransformDirection(new Vector3(0,-5-initialSpeedW,-initialSpeedH));
ichProjectile.velocity = transform.TransformDirection(new Vector3(0,-initialSpeedW,-5-initialSpeedH));

            Physics.IgnoreCollision(instantiatedSamen.collider,ich.collider);
            Physics.IgnoreCollision(instantiatedProjectile.collider,ich.collider);
Physics.IgnoreCollision(ichProjectile.collider,ich.collider);


            lastShot = Time.time;
            ammoCount--;
            StartCoroutine(Reload());

	        }
	    }
	}
