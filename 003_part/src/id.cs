using UnityEngine;

[System.Serializable]
public class id : MonoBehaviour
	{
	// Update is called once per frame
	void Update()
		{
	    Quaternion rotation = transform.rotation;
	    // These write raw quaternion parts, not angles; Unity normalizes the result when it is
	    // set, so the values are not degrees.
	    rotation.x = 0;
	    transform.rotation = rotation;
	    rotation = transform.rotation;
	    rotation.y = -90;
	    transform.rotation = rotation;
	    rotation = transform.rotation;
	    rotation.z = 0;
	    transform.rotation = rotation;
		}	
	}
