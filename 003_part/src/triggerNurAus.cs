/*
 * Every trigger entry, by any collider, sends Deaktivieren to each non-null object in ziele.
 */
using UnityEngine;

[System.Serializable]
public class triggerNurAus:MonoBehaviour {

	public GameObject[] ziele;
	
	public void  OnTriggerEnter ( Collider other  )  { Aus();  }
	
	
	public void  Aus (){
		
		for (int i=0;i<ziele.Length;i++) if(ziele[i]!=null) ziele[i].SendMessage("Deaktivieren");
	}
}
