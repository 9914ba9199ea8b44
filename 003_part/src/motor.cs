/*
 * Switches this object's hinge motor between an off set and an on set, each with an enable flag, a
 * target velocity and a force. Start applies the off set. Activate and Aktivieren apply the on
 * set, and Deaktivieren restores the off set.
 */
using UnityEngine;

[System.Serializable]
public class motor:MonoBehaviour {

	public bool motorBeiAus;
	public int motorgeschwindigkeitAus;
	public int motorkraftAus;
	public bool motorBeiAn;
	public int motorgeschwindigkeitAn;
	public int motorkraftAn;
	
	public void  Start (){ Deaktivieren();}
	
	public void  Activate (){ Aktivieren();}
	
	public void  Aktivieren (){
		
		GetComponent<HingeJoint>().useMotor=motorBeiAn;
		// JointMotor is a struct, so each change is written back to the joint. When the flag is
		// false, the motor values are left untouched.
		if(GetComponent<HingeJoint>().useMotor==true){
			JointMotor motoren;
			motoren=GetComponent<HingeJoint>().motor;
			motoren.targetVelocity=motorgeschwindigkeitAn;
			GetComponent<HingeJoint>().motor=motoren;
			motoren=GetComponent<HingeJoint>().motor;
			motoren.force=motorkraftAn;
			GetComponent<HingeJoint>().motor=motoren;	
		}
	}
	
	public void  Deaktivieren (){
		
		GetComponent<HingeJoint>().useMotor=motorBeiAus;
		if(GetComponent<HingeJoint>().useMotor==true){
			JointMotor motoren;
			motoren=GetComponent<HingeJoint>().motor;
			motoren.targetVelocity=motorgeschwindigkeitAus;
			GetComponent<HingeJoint>().motor=motoren;
			motoren=GetComponent<HingeJoint>().motor;
			motoren.force=motorkraftAus;
			GetComponent<HingeJoint>().motor=motoren;	
			}
	}
}
