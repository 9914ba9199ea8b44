/*
 * Sets the player's wight hitpoints to playerHitpoints, truncated to an integer, when the player
 * enters, and can destroy itself afterward.
 */
using UnityEngine;

public class PlayerHitpoints : MonoBehaviour {

	public float playerHitpoints = 3;	
	public IWight wight;
	public bool triggerOnlyOnce=true;

void OnTriggerEnter(Collider other){
	if(Relations.Is(other.gameObject, "player")){
		wight = Wight.Get(other.gameObject);
		wight.Hitpoints = (int)playerHitpoints;
		if(triggerOnlyOnce == true)Destroy(gameObject);
	}
}
}
