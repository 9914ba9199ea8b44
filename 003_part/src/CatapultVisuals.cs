/*
 * Every frame this object's local z rotation follows the catapult's: subtract 90, divide by
 * factor, then add correction.
 */
using UnityEngine;

[System.Serializable]
public class CatapultVisuals : MonoBehaviour {
	
	public GameObject catapult;
	public float factor = 2;
	public float correction = 5;
	
	public void Start () {
	
	}
	public void Update () {
		if(catapult.transform.localEulerAngles.z >= 0)
		{
			// With the defaults, a catapult z of 130 gives (130-90)/2+5 = 25 degrees.
			float a = ((catapult.transform.localEulerAngles.z-90)/factor)+correction;
			// Edit a copy of the angles, then assign it back.
			Vector3 hp1 = transform.localEulerAngles;
			hp1.z = a;
			transform.localEulerAngles = hp1;
		}
		else
		{
			float b = ((catapult.transform.localEulerAngles.z-90)/factor/1.5f)+correction;
			Vector3 hp2 = transform.localEulerAngles;
			hp2.z = b;
			transform.localEulerAngles = hp2;
		}
	}
}
