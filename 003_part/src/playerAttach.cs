/*
 * While the down key is held, hinges this object to a rigidbody found within 2 units straight
 * below; releasing the key removes the hinge.
 */
using UnityEngine;

[System.Serializable]
public class playerAttach : MonoBehaviour
	{
	// Update is called once per frame
	void Update()
		{
		if(Input.GetKey("down"))									
			{
			// This check stops a second hinge from being added on later frames.
			if(!GetComponent("HingeJoint"))
			     {
			    RaycastHit hit = new RaycastHit();

			    if(Physics.Raycast(transform.position,-Vector3.up,out hit,2) && hit.rigidbody)
			        {
			        HingeJoint hinge = gameObject.AddComponent<HingeJoint>();
			        print("attach player to " + hit.rigidbody);
		            hinge.connectedBody = hit.rigidbody;
                    }
			    }

			}	
		else
			{
			if(GetComponent("HingeJoint"))
			     Destroy(GetComponent("HingeJoint"));
			}
		}
	}
