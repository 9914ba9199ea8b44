/*
 * When the assigned myTack object enters this trigger, its TackBody gets WakeUpNow and then Jump;
 * other colliders are ignored.
 */
using UnityEngine;

[System.Serializable]
public class TackWakeUpNow : MonoBehaviour {

	
	public GameObject myTack;
	
	
	public void  OnTriggerEnter ( Collider other  )  {
    	if(other.gameObject==myTack)
    	{
		    other.gameObject.GetComponent("TackBody").SendMessage("WakeUpNow");
		    other.gameObject.GetComponent("TackBody").SendMessage("Jump");
		}
	}
}
