/*
 * Fires once. After the player has come near, a trigger entry or any hurt plays the audio,
 * destroys objectToDestroy, sends Activate to the targets and removes this component.
 */
using UnityEngine;

[System.Serializable]
public class triggerNurAn:MonoBehaviour,IHurt {

	public GameObject[] targets;
	public GameObject objectToDestroy;
	public bool playerOnlyTrigger;
	
	private bool awake;
	private float wakeUpDistance = 1500;
	
	public void  Update (){
		
		// Don't proceed until awake.
		if (!awake && Reference.Player) {
			// This compares against the squared distance, so 1500 means about 38.7 units; once
			// set, awake stays true.
			if ((transform.position - Reference.Player.transform.position).sqrMagnitude > wakeUpDistance)
				return;

			// Wake up!
			awake = true;
		}
	}
	
	public void  OnTriggerEnter ( Collider other  )  { 
		if(playerOnlyTrigger==true){
			if(other.gameObject!=Reference.Player) return;
		}
	
		if (awake == true)
			TriggerOn();
	}
	
	public void  TriggerOn (){
		if(audio)audio.Play();
		if(objectToDestroy)Destroy(objectToDestroy);
			
		for (int i=0;i<targets.Length;i++) if(targets[i]!=null) targets[i].SendMessage("Activate");
		// Removing the component stops any later entry or hurt from firing it again.
		Destroy(this);}
	
	public HurtResponse  ReceiveHurt ( MonoBehaviour sender ,   HurtType hurtType  ) {
	if (awake == true)
			TriggerOn();
		return HurtResponse.NotHandled;
	}
	
}
