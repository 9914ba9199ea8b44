/*
 * Animates a head in Update and manages an AudioSource. A counter cycles through 90 units at 3.5
 * per second and selects a Headaction2 from fixed windows. Each state swings one rotation offset
 * with a sine whose amplitude grows each frame, and the yaw gap between wight and headBase adds a
 * lean on top. Setting variations to false freezes the current state.
 */
using UnityEngine;

public enum Headaction2 {
	Idle, ShakingNoNo, ShakingWater, Leaning, Burp
}

[System.Serializable]
public class headControllerStatesSound : MonoBehaviour {
	public GameObject head;
	public GameObject headBase;
	public GameObject wight;
	public float correctionX=1;
	public float correctionY=1;
	public float correctionZ=1;
	public bool variations=true;
	public AudioClip mySound1;
	public AudioClip mySound2;
	public AudioClip mySound3;
	private Headaction2 currentHeadState;
	private float zaehler;
	private float controry;
	private float controrz;
	private float controrx;
	private float controrwy;
	private float controrwz;
	private float controrwx;

	
	public void  Start (){
		// Gives each instance a random phase within the 90-unit cycle.
		zaehler=Random.value*90;
		currentHeadState=Headaction2.Idle;

	}
	
	public void  Update () {
		
		if(variations==true){
		if(zaehler<=90){
			zaehler=zaehler+(3.5f*Time.deltaTime);
			// Resetting to 0 skips the state update for that frame, so the Idle state set in the
			// 80 to 90 range carries over.
			if(zaehler>=90)zaehler=0;
			else if(zaehler>5 && zaehler<10)currentHeadState=Headaction2.Leaning;
			else if(zaehler>15 && zaehler<25)currentHeadState=Headaction2.Burp;
			else if(zaehler>35 && zaehler<40)currentHeadState=Headaction2.Leaning;
			else if(zaehler>55 && zaehler<60)currentHeadState=Headaction2.ShakingNoNo;
			else if(zaehler>75 && zaehler<80)currentHeadState=Headaction2.ShakingWater;
			else currentHeadState=Headaction2.Idle;	
			
		}
		}
		
		switch(currentHeadState) {
			case Headaction2.Idle:
				// The clip is assigned and Play is called only when the loaded clip differs from
				// mySound1, so the sound is not restarted every frame.
				if(audio.clip!=mySound1 ){audio.clip=mySound1; audio.Play();}
				controry=controry*0.9f;
				controrz=controrz*0.9f;
				controrx=controrx*0.9f;
				
				break;
			case Headaction2.ShakingNoNo:
				if(audio.clip!=mySound1 ){audio.clip=mySound1; audio.Play();}
				controry=controry*0.9f;
				controrz=Mathf.Sin(Time.realtimeSinceStartup/0.08f)/Mathf.PI*controrwz;
				// No state reduces an amplitude field, so each keeps the largest value reached
				// (about 91, up to 101 for the x amplitude through Leaning, or 61), and later
				// episodes start from there.
				if(controrwz<=90)controrwz=controrwz+1;
				controrx=controrx*0.9f;
				break;
				
			case Headaction2.ShakingWater:
				if(audio.clip!=mySound1 ){audio.clip=mySound1; audio.Play();}
				controry=controry*0.9f;
				controrz=controrz*0.9f;
				// Dividing time by 0.03 gives the fastest swing here, with a period of about 0.19
				// s (2π·0.03); Leaning's 0.3 gives about 1.9 s.
				controrx=Mathf.Sin(Time.realtimeSinceStartup/0.03f)/Mathf.PI*controrwx;
				if(controrwx<=90)controrwx=controrwx+1;
				break;
				
			case Headaction2.Leaning:
				if(audio.clip!=mySound1 ){audio.clip=mySound1; audio.Play();}
				controry=controry*0.9f;
				controrz=controrz*0.9f;
				controrx=Mathf.Sin(Time.realtimeSinceStartup/0.3f)/Mathf.PI*controrwx;
				if(controrwx<=100)controrwx=controrwx+1;		
				break;
				
			case Headaction2.Burp:
				if(audio.clip!=mySound1 ){audio.clip=mySound1; audio.Play();}
				controry=Mathf.Sin(Time.realtimeSinceStartup/0.3f)/Mathf.PI*controrwy+controrwy/3;
				if(controrwy<=60)controrwy=controrwy+1;
				controrz=controrz*0.9f;
				controrx=controrx*0.9f;

				
				break;
		}
		
		// DeltaAngle returns the signed shortest yaw gap between -180 and 180. A gap of 40 with
		// corrections 1 and zero offsets yields (-4, -4, 4).
		float yawDifference=Mathf.DeltaAngle(wight.transform.rotation.eulerAngles.y, headBase.transform.rotation.eulerAngles.y);
		float EulerAbs=yawDifference;
		// This makes the value non-positive, so the x lean tips one way whatever the sign of the
		// gap.
		if(EulerAbs>0)EulerAbs=EulerAbs*-1;
		head.transform.localRotation = Quaternion.Euler(EulerAbs/10*correctionX+controry, -yawDifference/10*correctionY+controrz, yawDifference/10*correctionZ+controrx);
	}
}
