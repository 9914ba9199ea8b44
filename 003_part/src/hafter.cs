/*
 * Makes this body stick where it hits hard enough: above steckWucht (default 20) relative speed,
 * it freezes or attaches itself to what it struck.
 */
using UnityEngine;

[System.Serializable]
public class hafter : MonoBehaviour
	{
	public int steckWucht;

	public hafter()
		{
		steckWucht = 20;
		}

	public void OnCollisionEnter(Collision collision)
	    {
        if(!(collision.relativeVelocity.magnitude <= steckWucht))
            {
            if(collision.rigidbody == false)
                {
                rigidbody.isKinematic = true;
                }
            else 
                {
                // Bodies with a greiferB child are stuck to only when they hold the full path down
                // to evilboyhead, and then this is parented to brustB.
                if(collision.transform.Find("greiferB") == null)
                    {
                    rigidbody.isKinematic = true;
                    collider.isTrigger = true;
                    transform.parent = collision.transform;
                    }
                if(collision.transform.Find("greiferB/bauchB/brustB/halsB/evilboyhead") != null)
                    {
                    rigidbody.isKinematic = true;
                    collider.isTrigger = true;
                    transform.parent = collision.transform.Find("greiferB/bauchB/brustB");
                    }
                }
            }
	    }
	}
