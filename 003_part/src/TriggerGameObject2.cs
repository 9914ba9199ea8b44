/*
 * A one-shot trigger driven by inspector arrays. The first qualifying rigidbody to enter starts a
 * delay. After it, the trigger destroys, spawns, enables physics, removes hinges, toggles hinge
 * springs and limits, sends Activate messages, then destroys itself.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

public class TriggerGameObject2 : MonoBehaviour {
	public bool playerActuator;
	public GameObject specificActuator;
	public string realtionActuator = null;
	public float minImpactSpeed = 0.0f;
	public float delay = 0.0f;
	public GameObject[] destroys;	
	public GameObject[] instantiates;
	public GameObject[] activatePhysics;
	public GameObject[] destroyJoints;
	public GameObject[] jointSpringOnOffs;
	public GameObject[] jointLimitOnOffs;
	public GameObject[] sendMessages;
	private bool fired = false;

	// Use this for initialization
	public virtual void Start() {
	
	}
	
	public virtual IEnumerator OnTriggerEnter(Collider other) {
		// && binds tighter than ||, so the player check applies only when playerActuator is set.
		// The collider also needs a rigidbody moving at least minImpactSpeed: a speed of 1.5
		// against 2 is ignored, and a later entry may still qualify.
		if ((other.gameObject == specificActuator) || Relations.Is(other.gameObject, new string[]{realtionActuator}) || (playerActuator == true) && Relations.Is(other.gameObject, new string[]{"player"})) if (other.rigidbody != null) if (!fired && !((other.rigidbody.velocity.magnitude<minImpactSpeed))) {
					fired = true;
					yield return new WaitForSeconds(delay);
					foreach(GameObject destroy in destroys) Destroy(destroy);
					// All copies spawn at the trigger's own position and rotation.
					foreach(GameObject instantiate in instantiates) Instantiate(instantiate, transform.position, transform.rotation);
					foreach(GameObject activatePhysic in activatePhysics) {
						activatePhysic.rigidbody.isKinematic = false;
				activatePhysic.rigidbody.WakeUp();
					}
					foreach(GameObject destroyJoint in destroyJoints) Destroy((HingeJoint)destroyJoint.GetComponent(typeof(HingeJoint)));
					foreach(GameObject jointSpringOnOff in jointSpringOnOffs) {
						if (((HingeJoint)jointSpringOnOff.GetComponent(typeof(HingeJoint))).useSpring == true) ((HingeJoint)jointSpringOnOff.GetComponent(typeof(HingeJoint))).useSpring = false; else ((HingeJoint)jointSpringOnOff.GetComponent(typeof(HingeJoint))).useSpring = true;
					}
					foreach(GameObject jointLimitOnOff in jointLimitOnOffs) {
						if (((HingeJoint)jointLimitOnOff.GetComponent(typeof(HingeJoint))).useLimits == true) ((HingeJoint)jointLimitOnOff.GetComponent(typeof(HingeJoint))).useLimits = false; else ((HingeJoint)jointLimitOnOff.GetComponent(typeof(HingeJoint))).useLimits = true;
					}
					// Null entries are skipped; every other object gets an Activate message.
					foreach(GameObject sendMessage in sendMessages) if (sendMessage != null) sendMessage.SendMessage("Activate");
					Destroy(gameObject);
				}
	}
}
