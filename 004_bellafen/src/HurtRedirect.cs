/*
 * Passes each hurt it receives on to every recipient and returns their combined response.
 */
using UnityEngine;


public class HurtRedirect : MonoBehaviour, IHurt {
	
	
	public GameObject[] recipients;
	
	public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType) {
		if(recipients == null || recipients.Length == 0) {
			return HurtResponse.Ignored;
		}
		
		// Ignored is the starting value, and each recipient's response is combined into it with a
		// bitwise OR.
		HurtResponse result = HurtResponse.Ignored;
		foreach(GameObject recipient in recipients) {
			result |= Hurt.Apply(sender, recipient, hurtType);
		}
		
		return result;
	}
}
