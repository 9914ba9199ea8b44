/*
 * Each trigger entry by any collider toggles aktiv. The first entry sends Aktivieren by name to
 * every non-null object in ziele, and the next entry sends Deaktivieren.
 */
using UnityEngine;

[System.Serializable]
public class triggerAnAus:MonoBehaviour {

	private bool aktiv;
	public GameObject[] ziele;
	
	public void  OnTriggerEnter ( Collider other  )  {  AnAus();  }
	
	public void  AnAus (){
		if(!aktiv){//Einschalten
			aktiv=true;
			for (int i=0;i<ziele.Length;i++) if(ziele[i]!=null) ziele[i].SendMessage("Aktivieren");
		}
		else{//Ausschalten
			aktiv=false;
			for (int i=0;i<ziele.Length;i++) if(ziele[i]!=null) ziele[i].SendMessage("Deaktivieren");
		}
	}
}
