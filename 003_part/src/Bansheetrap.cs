/*
 * A trigger reacts when the player enters it while it is ready. It spawns Dirt at SpawnPoint and
 * launches a BansheeWight from there with a set velocity. It then either destroys itself
 * (onlyOneShoot) or re-arms after five seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class Bansheetrap : MonoBehaviour
{
	public GameObject Banshee;
	public GameObject BansheeWight;
	public GameObject Dirt;
	public Transform thePlayer;
	public GameObject SpawnPoint;
	public float spawnVelocityUp;
	public float spawnVelocityLeft;
	public bool ready;
	public bool onlyOneShoot;

	public Bansheetrap()
	{
		spawnVelocityUp = 20;
		ready = true;
	}

	
	public virtual void Start()
	{
		if (thePlayer == null)
		{
			thePlayer = GameObject.Find("Player").transform;
		}
	}

	
	public virtual void Update()
	{
	}

	/// <summary>
	/// Runs as a coroutine; ready stays false during the five-second wait, so repeated entries
	/// spawn nothing.
	/// </summary>
	public virtual System.Collections.IEnumerator OnTriggerEnter(Collider other)
	{
		if (other.transform == thePlayer)
		{
			if (ready)
			{
				ready = false;
				if ((bool)Dirt)
				{
					UnityEngine.Object.Instantiate(Dirt, SpawnPoint.transform.position + new Vector3((float)0, (float)0, (float)0), transform.rotation);
				}
				if ((bool)BansheeWight)
				{
					GameObject newBansheeWight = (GameObject)UnityEngine.Object.Instantiate(BansheeWight, SpawnPoint.transform.position, transform.rotation);
					// Velocity is in the trap's local frame: spawnVelocityLeft along x and
					// spawnVelocityUp (20 by default) along y.
					newBansheeWight.rigidbody.velocity = transform.TransformDirection(new Vector3(spawnVelocityLeft, spawnVelocityUp, (float)0));
				}
				if (onlyOneShoot)
				{
					// Destroying the object also stops this coroutine, so ready is never set back.
					UnityEngine.Object.Destroy(gameObject);
				}
				yield return new WaitForSeconds((float)5);
				ready = true;
			}
		}
	}
}
