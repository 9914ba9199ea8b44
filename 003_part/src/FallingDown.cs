/*
 * Drives a body that lunges at the player from above. Update checks whether the target is close
 * enough, and Attack then pushes the Rigidbody down and toward it. Collisions and OnDrop clear
 * ready for one second, which pauses the lunges. Steck pins the body with a FixedJoint for one
 * second.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FallingDown : MonoBehaviour {

	public GameObject target;
	public bool ready = true;
	public bool attacking;
	public bool isHurting = true;

	public  void Start (){
		target = Reference.Player;
	}
	
	public  void Update (){
		if(target==null)return;
		// Together the last two tests need the object to be 3 to 10 units above the target, and
		// the first needs it within 5 sideways; dy = 4 passes, dy = -4 fails.
		if(Mathf.Abs(transform.position.x - target.transform.position.x) <= 5
			&& Mathf.Abs(transform.position.y - target.transform.position.y) <= 10
			&& transform.position.y - target.transform.position.y >= 3){
			Attack();
			attacking = true;
			return;
		}
		attacking = false;
	}
	
	public  void Attack (){
		if(ready == true){
			// Update calls this every frame while in range, so these impulses stack frame after
			// frame while ready stays true.
			GetComponent<Rigidbody>().AddForce(Vector3.down*4,ForceMode.Impulse);
			Vector3 direction = (target.transform.position - transform.position).normalized;
			GetComponent<Rigidbody>().AddForce(direction*4,ForceMode.Impulse);
		}
	}
	
	public IEnumerator OnCollisionEnter (Collision collision)  {
		if(isHurting == true){
		 	if(GetComponent<Rigidbody>().velocity.magnitude > 4.0)Hurt.Apply(this,collision.gameObject,HurtType.All);
		 }
		ready = false;
		// Bounces away from what it hit: upward if the other object's pivot is lower, otherwise
		// downward.
		if(collision.transform.position.y < transform.position.y)GetComponent<Rigidbody>().AddForce(Vector3.up*20,ForceMode.Impulse);
		else GetComponent<Rigidbody>().AddForce(Vector3.down*20,ForceMode.Impulse);
		// The coroutine resumes after one second and allows attacks again.
		yield return new WaitForSeconds(1);
		ready = true;
	}
		
	public IEnumerator Steck () {
		gameObject.AddComponent<FixedJoint>();
		yield return new WaitForSeconds(1);
		if(gameObject.GetComponent("FixedJoint"))Destroy(gameObject.GetComponent("FixedJoint"));	
	}
	
	public IEnumerator OnDrop () {
		if(gameObject.GetComponent("FixedJoint"))Destroy(gameObject.GetComponent("FixedJoint"));
		ready = false;
		GetComponent<Rigidbody>().AddForce(Vector3.up*20,ForceMode.Impulse);
		yield return new WaitForSeconds(1);
		ready = true;
	}
	
	public  void Main (){
	}
}
