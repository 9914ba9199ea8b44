/*
 * Makes an object react when it is hurt or struck. Any hurt triggers a reaction if reactOnAnyHurt
 * is set, and otherwise only reactToHurt does. A rigidbody hitting it at minImpactSpeed or more
 * can also trigger it. React waits startDelay, then either destroys the object or applies each
 * enabled option in turn: it frees physics, removes or toggles the hinge joint, removes the
 * collider, and sends Activate or Deactivate.
 */
using UnityEngine;
using System.Collections;

public class HurtGameObject : MonoBehaviour, IHurt {
	public bool reactOnAnyHurt = true;
	public HurtType reactToHurt = HurtType.BluntAttack;
	public bool reactOnPureImpact;
	public float minImpactSpeed;
	public float startDelay = 0;
	public bool destroy = false;
	public bool activatePhysics = false;
	public bool destroyJoint = false;
	public bool switchJointSpringOnOff = false;
	public bool switchJointLimitOnOff = false;
	public bool destroyCollider = false;
	public bool sendMessageActivate = false;
	public bool sendMessageDeactivate = false;
	private bool ready = true;
	
public void Start () {

}

void OnCollisionEnter(Collision collision) {
	if(reactOnPureImpact == true && collision.rigidbody != null){
		// This checks the other body's own velocity, not the relative collision speed.
		if(collision.rigidbody.velocity.magnitude >= minImpactSpeed){
		StartCoroutine (React());
		}
	}
}
public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType) {
	if (reactOnAnyHurt || hurtType == reactToHurt) {
		StartCoroutine(React());
		return HurtResponse.React;
	}
	
		return HurtResponse.None;
}

public IEnumerator React () {
	if(ready == true) {
		yield return new WaitForSeconds (startDelay);
		// Destroy takes priority, and every other option is skipped when it is set.
		if(destroy == true) Destroy(gameObject);
		else {
			if(activatePhysics == true && gameObject.rigidbody != null){
				gameObject.rigidbody.isKinematic = false;
				gameObject.rigidbody.WakeUp();
			}
			if(destroyJoint == true && gameObject.GetComponent(typeof(HingeJoint)) != null)
				Destroy(gameObject.GetComponent(typeof(HingeJoint)));
			if(switchJointSpringOnOff == true && gameObject.GetComponent(typeof(HingeJoint)) != null)
				(gameObject.GetComponent(typeof(HingeJoint)) as HingeJoint).useSpring =! (gameObject.GetComponent(typeof(HingeJoint)) as HingeJoint).useSpring;
			if(switchJointLimitOnOff == true && gameObject.GetComponent(typeof(HingeJoint)) != null){
				(gameObject.GetComponent(typeof(HingeJoint)) as HingeJoint).useLimits =! (gameObject.GetComponent(typeof(HingeJoint)) as HingeJoint).useLimits;
				// After toggling the limits it waits 0.1 seconds, then nudges the body upward with
				// a force of 50 and wakes it so the joint settles under the new limits.
				yield return new WaitForSeconds(0.1f);
				gameObject.rigidbody.AddForce (0,50,0);
				gameObject.rigidbody.WakeUp();
			}

			if(destroyCollider == true && gameObject.GetComponent(typeof(Collider)) != null)
				Destroy(gameObject.GetComponent(typeof(Collider)));
			if(sendMessageActivate == true) gameObject.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
			if(sendMessageDeactivate == true) gameObject.SendMessage("Deactivate", SendMessageOptions.DontRequireReceiver);
		}
	
	}
}
}
