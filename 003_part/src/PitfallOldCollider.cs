/*
 * Forwards trigger hits on this child to the parent's PitfallOld and runs that handler as a
 * coroutine owned by this child.
 */
using UnityEngine;

[System.Serializable]
public class PitfallOldCollider : MonoBehaviour
{
	public PitfallOldCollider()
	{
		
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
        this.StartCoroutine(transform.parent.GetComponent<PitfallOld>().OnTriggerEnter(other));
		
	}
	
}
