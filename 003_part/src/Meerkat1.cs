/*
 * Keeps a creature sunk 0.8 units while the player is far away and raises it when the player comes
 * near. Each move is a 0.8-second tween, and no checks run until it finishes.
 */
using UnityEngine;
using Bellafen.Tweener;

public class Meerkat1 : MonoBehaviour {
	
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
		targetHidden = new Vector3 (transform.position.x,transform.position.y-0.8f,transform.position.z);
		targetUnhidden = new Vector3 (transform.position.x,transform.position.y,transform.position.z);
	}
	
	void Update () {
		if(Animate.Has(this.transform)) {return;}
		
		
		
		
		if(hidden == false) {
			// Hides at a squared distance of 12.12 or more and shows at 10.1 or less. The gap
			// between the two values stops it flickering at the boundary.
			if((transform.position-hero.transform.position).sqrMagnitude >= alertDistance*1.2f){Hide(); return;}
		}
		if(hidden == true){
			if((transform.position-hero.transform.position).sqrMagnitude <= alertDistance){ UnHide();}
		}
		
	}
	
	public void Hide () {
		hidden = true;
		hiddenTimer = 0;
		Animate.To(transform, 0.8f, "position", targetHidden);
		
	}
	
	public void UnHide () {
		hidden = false;
		ready = false;
		Animate.To(transform, 0.8f, "position", targetUnhidden);
		
	}
}
