using UnityEngine;

[System.Serializable]
public class noRotationSamen : MonoBehaviour
	{
	// Update is called once per frame
	void Update()
		{
	    Quaternion rotation = transform.rotation;
	    // These are quaternion parts, not Euler degrees; y is set twice and z is not changed.
	    rotation.x = 270;
	    transform.rotation = rotation;
	    rotation = transform.rotation;
	    rotation.y = 0;
	    transform.rotation = rotation;
	    rotation = transform.rotation;
	    rotation.y = 0;
	    transform.rotation = rotation;
		}	
	}
