/*
 * Tunes a chain of hinge joints once at start. This object's hinge gets a fixed spring strength.
 * Each listed target with a HingeJoint has its spring scaled, its damper replaced and its
 * rigidbody mass scaled.
 */
using UnityEngine;

[System.Serializable]
public class brachCorrection:MonoBehaviour {

	public bool springCorrection=true;
	public int overwriteSpringOfFirstBranch=400;
	public float springFactor=1.5f;
	public float damper=1;
	public float massFactor=2;
	public GameObject[] targets;
	public void  Start (){
		if(springCorrection==true){
			int overwriteSpring=overwriteSpringOfFirstBranch;
			// JointSpring is a struct, so it is copied, edited and assigned back; editing the
			// returned copy alone would leave the joint unchanged.
			JointSpring feder=GetComponent<HingeJoint>().spring;
			feder.spring=overwriteSpring;
			GetComponent<HingeJoint>().spring=feder;
			
			for (int i=0;i<targets.Length;i++){
				if(targets[i]==null){continue;}
				if(targets[i].GetComponent<HingeJoint>())
				{
					// The spring is scaled rather than replaced, so a spring of 200 with
					// springFactor 1.5 becomes 300.
					float changedSpring=targets[i].GetComponent<HingeJoint>().spring.spring*springFactor;
					JointSpring abgeleitet=targets[i].GetComponent<HingeJoint>().spring;
					abgeleitet.spring=changedSpring;
					targets[i].GetComponent<HingeJoint>().spring=abgeleitet;
					// A damper value of 100 or more leaves each target's damper as it was.
					if(damper<100){
					float changedSpringDamper=damper;
					JointSpring abgeleitetDamper=targets[i].GetComponent<HingeJoint>().spring;
					abgeleitetDamper.damper=changedSpringDamper;
					targets[i].GetComponent<HingeJoint>().spring=abgeleitetDamper;
					}
					targets[i].rigidbody.mass=targets[i].rigidbody.mass*massFactor;
					
				}
				
			}
		}
		
	}
		
		
	
	
}
