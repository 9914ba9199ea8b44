/*
 * Sets a head's local rotation in LateUpdate from two sources: a lean from the yaw gap between
 * wight and headBase, and scripted wobbles picked by a looping counter. The counter runs through
 * 90 units at 3.5 per second, about 25.7 seconds per loop, and fixed windows map it to a
 * Headaction. Each state swings one offset with a sine whose amplitude grows by 1 per frame up to
 * a cap, while the other offsets and amplitudes shrink toward zero.
 */
using UnityEngine;

public enum Headaction {
	Idle, ShakingNoNo, ShakingWater, Leaning, Burp
}

[System.Serializable]
public class headControllerStates : MonoBehaviour {
	
	public GameObject head;
	public GameObject headBase;
	public GameObject wight;
	public float correctionX=1;
	public float correctionY=1;
	public float correctionZ=1;
	public float correctionLookUp=1;
	public bool variations=true;
	private Headaction currentHeadState;
	private float zaehler;
	private float controry;
	private float controrz;
	private float controrx;
	private float controrwy;
	private float controrwz;
	private float controrwx;

	
	public void  Start (){
		// Starts at a random point of the 90-unit cycle, so separate instances are out of phase.
		zaehler=Random.value*90;
		currentHeadState=Headaction.Idle;

	}
	
	public void  OnEnemyDefeated (){variations=false;}
	
	public void  LateUpdate () {
		
		// OnEnemyDefeated clears variations, which freezes the counter and the state; the frozen
		// state keeps animating.
		if(variations==true){
		if(zaehler<=90){
			zaehler=zaehler+(3.5f*Time.deltaTime);
			// Most windows are 5 units, about 1.4 s; the Burp window is 10 units, about 2.9 s. On
			// the wrap to 0 the state is not updated for that frame.
			if(zaehler>=90)zaehler=0;
			else if(zaehler>5 && zaehler<10)currentHeadState=Headaction.Leaning;
			else if(zaehler>15 && zaehler<25)currentHeadState=Headaction.Burp;
			else if(zaehler>35 && zaehler<40)currentHeadState=Headaction.Leaning;
			else if(zaehler>55 && zaehler<60)currentHeadState=Headaction.ShakingNoNo;
			else if(zaehler>75 && zaehler<80)currentHeadState=Headaction.ShakingWater;
			else currentHeadState=Headaction.Idle;	
			
		}
		}
		
		switch(currentHeadState) {
			case Headaction.Idle:
				// Idle shrinks every offset and amplitude by 10% per frame, so the next wobble
				// ramps up from near zero.
				controry=controry*0.9f;
				controrz=controrz*0.9f;
				controrx=controrx*0.9f;
				controrwy=controrwy*0.9f;
				controrwx=controrwx*0.9f;
				controrwz=controrwz*0.9f;
				
				break;
			case Headaction.ShakingNoNo:
				controry=controry*0.9f;
				// The peak offset is amplitude/π; at the cap of 91 that is about 29 degrees, with
				// a period of about 0.5 s (2π·0.08).
				controrz=Mathf.Sin(Time.realtimeSinceStartup/0.08f)/Mathf.PI*controrwz;
				if(controrwz<=90)controrwz=controrwz+1;
				controrx=controrx*0.9f;
				controrwy=controrwy*0.9f;
				controrwx=controrwx*0.9f;
				break;
				
			case Headaction.ShakingWater:
				controry=controry*0.9f;
				controrz=controrz*0.9f;
				controrx=Mathf.Sin(Time.realtimeSinceStartup/0.03f)/Mathf.PI*controrwx;
				if(controrwx<=90)controrwx=controrwx+1;
				controrwy=controrwy*0.9f;
				controrwz=controrwz*0.9f;
				break;
				
			case Headaction.Leaning:
				controry=controry*0.9f;
				controrz=controrz*0.9f;
				controrx=Mathf.Sin(Time.realtimeSinceStartup/0.3f)/Mathf.PI*controrwx;
				if(controrwx<=100)controrwx=controrwx+1;
				controrwy=controrwy*0.9f;
				controrwz=controrwz*0.9f;
				
				break;
				
			case Headaction.Burp:
				// Burp adds a bias of a third of the amplitude; at 61 that is about 20 degrees,
				// plus a swing of about 19.
				controry=Mathf.Sin(Time.realtimeSinceStartup/0.3f)/Mathf.PI*controrwy+controrwy/3;
				if(controrwy<=60)controrwy=controrwy+1;
				controrz=controrz*0.9f;
				controrx=controrx*0.9f;
				controrwz=controrwz*0.9f;
				controrwx=controrwx*0.9f;

				break;
		}
		
		float yawDifference=Mathf.DeltaAngle(wight.transform.rotation.eulerAngles.y, headBase.transform.rotation.eulerAngles.y);
		float EulerAbs=yawDifference;
		if(EulerAbs>0)EulerAbs=EulerAbs*-1;
		// controry feeds the x angle, controrz feeds y and controrx feeds z. With corrections 1
		// and no wobble, a yaw gap of 30 gives (-3, -3, 3), because the x lean always uses the
		// gap's negated magnitude.
		head.transform.localRotation = Quaternion.Euler(EulerAbs/10*correctionX+controry, -yawDifference/10*correctionY+controrz, yawDifference/10*correctionZ+controrx);
	}
}
