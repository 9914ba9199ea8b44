using UnityEngine;

[System.Serializable]
public class id : MonoBehaviour
	{
	// Update is called once per frame
	void Update()
		{
	    Vector3 rotation = transform.eulerAngles;
	    // These write Euler angles in degrees, which Unity converts to a rotation when it is
	    // set.
	    rotation.x = 0;
	    transform.eulerAngles = rotation;
	    rotation = transform.eulerAngles;
	    rotation.y = -90;
	    transform.eulerAngles = rotation;
	    rotation = transform.eulerAngles;
	    rotation.z = 0;
	    transform.eulerAngles = rotation;
		}	
	}
