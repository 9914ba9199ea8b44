/*
 * Works as a one-shot tripwire. A trigger entry, or any hurt not in the fire category, while awake
 * runs TriggerOn. TriggerOn plays a sound, removes the string, hands the rope to physics, sends
 * Activate to the targets, and destroys objectToDestroy and this component.
 */
using UnityEngine;
using System;
using System.Collections;
	
[System.Serializable]
public class tripwire:MonoBehaviour,IHurt {

	public GameObject[] targets;
	public GameObject rope;
	public GameObject @string;
	public bool playerOnlyTrigger;
	public bool playerMustBeClose;
	public GameObject objectToDestroy;
	
	public bool awake=true;
	
	private float wakeUpDistance=800;
	
	public void  Update (){
		// Don't proceed until awake.
		if (!awake && Reference.Player) {
			// 800 is a squared distance, about 28.3 units.
			if ((transform.position - Reference.Player.transform.position).sqrMagnitude > wakeUpDistance)
				return;

			// Wake up!
			awake = true;
		}
		// If player must be close, then he must remain close to stay awake.
		if (playerMustBeClose && awake && Reference.Player) {
			// awake starts true, so with playerMustBeClose the wire sleeps from the first frame
			// the player is farther away.
			if ((transform.position - Reference.Player.transform.position).sqrMagnitude >= wakeUpDistance)
				awake = false;
		}
		}
	

	public void  OnTriggerEnter ( Collider other  )  { 
		if(playerOnlyTrigger==true){
			if(other.gameObject!=Reference.Player) return;
		}
	
		if (awake == true) StartCoroutine(TriggerOn());
	}
	
	public IEnumerator  TriggerOn (){
		
		// Disabling before any yield makes any second call return at once; the coroutine itself
		// keeps running while the component is disabled.
		if(!enabled) yield break;
		enabled=false;
		Sound.Play(this,"tripwireSound",1,1);
		
		if(@string)Destroy(@string);
		// Turning off isKinematic lets the physics simulation move the rope.
		if(rope)rope.rigidbody.isKinematic=false;
		for (int i=0;i<targets.Length;i++) if(targets[i]!=null) targets[i].SendMessage("Activate");
		
		if(objectToDestroy){
			// Move it up quickly.
			objectToDestroy.transform.position = objectToDestroy.transform.position + new Vector3(0, 2000, 0);
			
			// Destroy runs only after this wait, so the object spends 0.1 s 2000 units above its
			// old position.
			yield return new WaitForSeconds(0.1f);
			
			Destroy(objectToDestroy);
		}
		
		Destroy(this);
	}
	
	public HurtResponse  ReceiveHurt ( MonoBehaviour sender ,  HurtType  hurtType  ) {  if (awake == true && Hurt.Category(hurtType) != Hurt.HurtCategory.Fire) StartCoroutine(TriggerOn());  return HurtResponse.NotHandled;  }
	
}
