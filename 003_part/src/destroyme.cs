/*
 * Destroys its own object as soon as any collider enters its trigger.
 */
using UnityEngine;

[System.Serializable]
public class destroyme : MonoBehaviour
	{
	public virtual void OnTriggerEnter(Collider other)
	    {
        Destroy(gameObject);
	    }
	}
