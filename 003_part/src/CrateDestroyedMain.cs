/*
 * Clears all rigidbody constraints 0.2 s after spawn, so the piece starts held by whatever
 * constraints it came with and then moves freely.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CrateDestroyedMain : MonoBehaviour
{
	public CrateDestroyedMain()
	{
		
	}
	
	public virtual IEnumerator Start()
	{
	    yield return new WaitForSeconds(0.2f);            
      	rigidbody.constraints = RigidbodyConstraints.None;
	}
	
}
