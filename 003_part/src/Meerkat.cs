/*
 * Makes a creature duck 1 unit into the ground when the player comes close, then pop back up.
 * Start records both positions. Update counts 3 seconds hidden before UnHide, then 1 second
 * visible before ready allows another hide. Proximity checks are skipped while a tween is running.
 */
using UnityEngine;
using Bellafen.Tweener;

public class Meerkat : MonoBehaviour {

	public GameObject hero;
	public bool hidden = false;
	public float alertDistance = 10.1f;
	public float wakeUpDistance = 15.1f;
	private float hiddenTimer;
	private float unHiddenTimer;
	private Vector3 targetHidden;
	private Vector3 targetUnhidden;
	public bool ready = true;



void Start () {
	if(hero == null) {hero = GameObject.Find("Player");}
	targetHidden = new Vector3 (transform.position.x,transform.position.y-1,transform.position.z);
	targetUnhidden = new Vector3 (transform.position.x,transform.position.y,transform.position.z);
}

void Update () {
	if(hidden == true){
		// The timers run before the tween check, so hiding time counts even while the motion is
		// still playing.
		if(hiddenTimer <= 3) {
			hiddenTimer += 1 * Time.deltaTime;}
			if(hiddenTimer >= 3) {UnHide();}
	}
	else{
		hiddenTimer = 0;
	}	
	if(hidden == false){
		if(unHiddenTimer <= 1) {
			unHiddenTimer += 1 * Time.deltaTime;}
			if(unHiddenTimer >= 1) {ready = true;}
	}
	else{
		unHiddenTimer = 0;
	}	

	if(Animate.Has(this.transform)) {return;}
		


		
	if(hidden == false && ready == true) {
		// This compares squared distance against alertDistance unsquared, so 10.1 triggers within
		// about 3.18 units.
		if((transform.position-hero.transform.position).sqrMagnitude <= alertDistance){Hide();}
	}
	
}

public void Hide () {
	hidden = true;
	hiddenTimer = 0;
	Animate.To(transform, 0.2f, "position", targetHidden);
	
}

public void UnHide () {
	hidden = false;
	// Clearing ready blocks another hide until unHiddenTimer reaches 1 second.
	ready = false;
	Animate.To(transform, 0.4f, "position", targetUnhidden);
	
}
}
