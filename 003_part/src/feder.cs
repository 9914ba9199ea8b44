/*
 * Switches this object's hinge spring between two inspector-set configurations, off and on, each
 * with an enable flag, a target position, a strength and a damper. Start applies the off set.
 * Activate applies the on set, and Deactivate or Deaktivieren restores the off set. All of these
 * are public, so other objects can call them by name.
 */
using UnityEngine;

[System.Serializable]
public class feder:MonoBehaviour {

	public bool federBeiAus;
	public int federpositionAus;
	public int federkraftAus;
	public int federdamperAus;
	public bool federBeiAn;
	public int federpositionAn;
	public int federkraftAn;
	public int federdamperAn;
	
	public void  Start (){ Deaktivieren();}
	
	public void  Activate (){
		
		GetComponent<HingeJoint>().useSpring=federBeiAn;
		// Spring values are written only when the chosen set enables the spring; otherwise the
		// joint keeps its previous values unused.
		if(GetComponent<HingeJoint>().useSpring==true){
			JointSpring federn;
			// Each field change is a copy, edit and write-back, because the spring property
			// returns a struct.
			federn=GetComponent<HingeJoint>().spring;
			federn.targetPosition=federpositionAn;
			GetComponent<HingeJoint>().spring=federn;
			federn=GetComponent<HingeJoint>().spring;
			federn.spring=federkraftAn;
			GetComponent<HingeJoint>().spring=federn;
			federn=GetComponent<HingeJoint>().spring;
			federn.damper=federdamperAn;
			GetComponent<HingeJoint>().spring=federn;
		}
	}
	
	public void  Deactivate (){ Deaktivieren();}
	
	public void  Deaktivieren (){
		
		GetComponent<HingeJoint>().useSpring=federBeiAus;
		if(GetComponent<HingeJoint>().useSpring==true){
			JointSpring federn;
			federn=GetComponent<HingeJoint>().spring;
			federn.targetPosition=federpositionAus;
			GetComponent<HingeJoint>().spring=federn;
			federn=GetComponent<HingeJoint>().spring;
			federn.spring=federkraftAus;
			GetComponent<HingeJoint>().spring=federn;
			federn=GetComponent<HingeJoint>().spring;
			federn.damper=federdamperAus;
			GetComponent<HingeJoint>().spring=federn;
			}
	}
}
