//This Script handels the death of Ptah's Demons
using System;
using UnityEngine;
using System.Collections;

//This Script handels the death of Ptah's Demons
[System.Serializable]
public class Deamon : MonoBehaviour
{
	
	private bool ready = true;
	public GameObject instantiate;						//Spawns the prefab on Deamons position
	public GameObject instantiateSound;
	
	public IWight wight;
	
	public virtual void Start()
	{

		wight = Wight.Get(transform);
	}

	public virtual void Update()
	{
		
		// The ready flag makes sure the death sequence starts only once even though hitpoints stay
		// below 1.
		if (wight.Hitpoints < 1 && ready == true)
		{
			ready = false;
			
			StartCoroutine(Die());
		}
	}
	
	public virtual IEnumerator Die()
	{
					
		// Timing: sound after 0.5 s, first effect after 1.5 s, a second effect and removal after
		// 1.7 s.
		yield return new WaitForSeconds(0.5f);
		Instantiate(instantiateSound, transform.position, Quaternion.identity);
		
		yield return new WaitForSeconds(1);
		
		Instantiate(instantiate, transform.position, Quaternion.identity);
		rigidbody.isKinematic = true;
		
		yield return new WaitForSeconds(0.2f);

		Instantiate(instantiate, transform.position, Quaternion.identity);
		Destroy(gameObject);
	   
	   
		
	}

}
