/*
 * Every frame, copies the head's local Euler angles onto this transform one axis at a time, so the
 * hair turns with the head.
 */
using UnityEngine;

[System.Serializable]
public class HairRotatioan : MonoBehaviour {

	public  GameObject head;
	
	public  void Start (){
	}
	
	public  void Update (){
		// head must be assigned before Update runs.
		float headX = head.transform.localEulerAngles.x;
		Vector3 anglesX = transform.localEulerAngles;
		anglesX.x = headX;
		transform.localEulerAngles = anglesX;
		float headY = head.transform.localEulerAngles.y;
		Vector3 anglesY = transform.localEulerAngles;
		anglesY.y = headY;
		transform.localEulerAngles = anglesY;
		float headZ = head.transform.localEulerAngles.z;
		Vector3 anglesZ = transform.localEulerAngles;
		anglesZ.z = headZ;
		transform.localEulerAngles = anglesZ;
	}
	
	public  void Main (){
	}
}
