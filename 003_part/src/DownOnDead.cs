/*
 * Once the wight from Wight.Get reaches zero hitpoints or fewer, lowers the downOnDead object by
 * half a unit, one time only.
 */
using System;
using UnityEngine;


	
	
[System.Serializable]
public class DownOnDead : MonoBehaviour
{
	
	public GameObject downOnDead;
	
	public IWight wight;
	private bool ready = true;
	
	public DownOnDead()
	{
		
		
	}
	
	
	public virtual void Start()
	{
		
		wight = Wight.Get(transform);
		
		
	}
	
	public virtual void Update()
	{
		if (wight.Hitpoints <= 0 && ready)
		{
			// Cleared first so the drop happens only once.
			ready = false;
			
			if (downOnDead)
			{
				Vector3 position = downOnDead.transform.position;
				position.y = position.y - 0.5f;
				downOnDead.transform.position = position;
			}
		}
	}

}
