using UnityEngine;

[System.Serializable]
public class RopePendulum : MonoBehaviour {

	public void Start () {
		// Detach an inactive connected body
		// With a connected body, use a strong spring and limits; otherwise turn both off
		if(((HingeJoint)GetComponent(typeof(HingeJoint))).connectedBody != null && (((HingeJoint)GetComponent(typeof(HingeJoint))).connectedBody.gameObject.activeInHierarchy == false))
		{
			((HingeJoint)GetComponent(typeof(HingeJoint))).connectedBody = null;
		}

		if(((HingeJoint)GetComponent(typeof(HingeJoint))).connectedBody != null)
		{
			((HingeJoint)GetComponent(typeof(HingeJoint))).useSpring = true;
			// The large spring makes a connected rope hold its rest angle firmly within its
			// limits.
			// JointSpring is a struct, so it has to be copied, changed and assigned back to take
			// effect.
			JointSpring eineFeder = ((HingeJoint)GetComponent(typeof(HingeJoint))).spring;
			eineFeder.spring = 500000;
			((HingeJoint)GetComponent(typeof(HingeJoint))).spring = eineFeder;
			((HingeJoint)GetComponent(typeof(HingeJoint))).useLimits = true;
		}
		else
		{
			((HingeJoint)GetComponent(typeof(HingeJoint))).useSpring = false;
			((HingeJoint)GetComponent(typeof(HingeJoint))).useLimits = false;
		}
	}
}
