/*
 * Fires a spear 0.1 s after Activate, with a sound, along the shooter's local up axis.
 * onlyOneShoot is private and never changes from true, so each shooter fires once and then
 * destroys PseudoSpear and this component. The reload path after that is never reached while
 * onlyOneShoot holds.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SpearShooter : MonoBehaviour
{
	public GameObject Spear;
	public GameObject PseudoSpear;
	private float shootForce = 100;
	private float shootSpread;
	private bool ready = true;
	private bool onlyOneShoot = true;
	public float reloadTime = 2;
	public SpearShooter()
	{
		
	}
	
	public virtual void Start()
	{
		// Each shooter raises its pitch by a random amount up to 0.6, so several shooters do not
		// sound alike.
		audio.pitch = audio.pitch + Random.value * 0.6f;
	}
	
	public virtual void Update()
	{
	}
	
	public virtual IEnumerator Activate()
	{
		ready = false;
		yield return new WaitForSeconds(0.1f);
		audio.Play();
		

		if(Spear)
		{
			GameObject newSpear = (GameObject)Instantiate(Spear, transform.position+new Vector3(0,0,0), transform.rotation);

			// The velocity is built in the spear's local frame and turned into world space.
			// shootSpread is private and stays 0, so the local velocity is always exactly
			// (0,100,0).
			Vector3 velocity=newSpear.transform.TransformDirection(new Vector3((Random.value - 0.5f)*shootSpread,shootForce + (Random.value - 0.5f) * shootSpread,0));
			// A spear without a rigidbody is a RaySpear, shot alone: its own hit set, no volley border.
			if (newSpear.rigidbody) newSpear.rigidbody.velocity = velocity;
				else newSpear.GetComponent<RaySpear>().Shoot(velocity, new System.Collections.Generic.HashSet<GameObject>(), 0);
		}
		
		if(onlyOneShoot)
		{
			Destroy(PseudoSpear);
			Destroy(this);	
		}		
		
		
		yield return new WaitForSeconds(reloadTime);
		ready = true;		
	}
}
