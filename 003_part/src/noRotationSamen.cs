using UnityEngine;

[System.Serializable]
public class noRotationSamen : MonoBehaviour
	{
	// Update is called once per frame
	void Update()
		{
	    Vector3 rotation = transform.eulerAngles;
	    // These are Euler degrees; x is set to 270, then y and z are cleared.
	    rotation.x = 270;
	    transform.eulerAngles = rotation;
	    rotation = transform.eulerAngles;
	    rotation.y = 0;
	    transform.eulerAngles = rotation;
	    rotation = transform.eulerAngles;
	    rotation.z = 0;
	    transform.eulerAngles = rotation;
		}	
	}
