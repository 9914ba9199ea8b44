/*
 * Turns targets on when something enters or stays in the trigger, and sends them Deaktivieren once
 * timer seconds pass without a reset.
 */
using UnityEngine;

[System.Serializable]
public class triggerAnSelbstAus:MonoBehaviour {

	public GameObject[] ziele;
	public float timer=0.5f;
	public bool MehrfachDrueckenErlaubt=true;
	public bool DraufbleibenErlaubt=true;
	public bool aktiv;
	public bool losgelassen;
	public float zaehler;
	public AudioClip triggerSound;
	
	public void  Update (){
		
		// zaehler starts at 0 unless set in the inspector, so Aus also runs about timer seconds
		// after start. Once zaehler passes timer it stops counting until an entry or a stay resets
		// it.
		if(zaehler<=timer){
			zaehler=zaehler+(1*Time.deltaTime);
			if(zaehler>=timer){
				Aus();
				aktiv=false;
			}
		}
	}
	
	public void  OnTriggerEnter ( Collider other  )  { 
	if(MehrfachDrueckenErlaubt==true || aktiv==false){
		zaehler=0;
		An();
		aktiv=true;
		losgelassen=false;
		if(triggerSound)audio.PlayOneShot(triggerSound);
		} 
	} 
	
	/// <summary>
	/// Each stay callback resets the count, so with timer 0.5 the targets stay on until 0.5 s after
	/// the last overlap.
	/// </summary>
	public void  OnTriggerStay ( Collider other  )  { 
		if(DraufbleibenErlaubt==true){
			zaehler=0;
			if(aktiv==false){ 
			An(); aktiv=true;losgelassen=false;}
			}
	} 
	
	public void  OnTriggerExit ( Collider other  )  { losgelassen=true; } 
	
	public void  An (){
		
		for (int i=0;i<ziele.Length;i++) if(ziele[i]!=null) ziele[i].SendMessage("Activate");
	}
	
	public void  Aus (){
		
		for (int i=0;i<ziele.Length;i++) if(ziele[i]!=null) ziele[i].SendMessage("Deaktivieren");
	}
}
