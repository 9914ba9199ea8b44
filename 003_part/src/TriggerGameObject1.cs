/*
 * A one-shot trigger that runs up to three staged actions when the chosen object, or one with a
 * matching relation, enters it. Each stage may spawn a prefab, destroy an object, put a body under
 * physics and toggle a hinge spring. The stages are separated by delay and delay2 seconds, and the
 * trigger destroys itself after the last one.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

public class TriggerGameObject1 : MonoBehaviour {
	public GameObject myWight;
	public string realtion = null;
	public bool usePlayerAsWight = true;
	public GameObject destroy1;
	public GameObject instantiate1;
	public GameObject activate1;
	public GameObject switchSpringOnOff1;
	private Transform target1Transform;	
	public float delay = 0.0f;
	public GameObject destroy2;
	public GameObject instantiate2;
	public GameObject activate2;
	public GameObject switchSpringOnOff2;
	private Transform target2Transform;	
	public float delay2 = 0.0f;
	public GameObject destroy3;
	public GameObject instantiate3;
	public GameObject activate3;
	public GameObject switchSpringOnOff3;
	private Transform target3Transform;
	private bool fired = false;
	// Use this for initialization
	public virtual void Start() {
		// Each stage spawns at the trigger's own transform unless that stage has a destroy target,
		// in which case it spawns where that object stands.
		target1Transform = transform;
		target2Transform = transform;
		target3Transform = transform;
		if (destroy1 != null) target1Transform = destroy1.transform;
		if (destroy2 != null) target2Transform = destroy2.transform;
		if (destroy3 != null) target3Transform = destroy3.transform;
		// With usePlayerAsWight set, any object assigned in the inspector is replaced by the one
		// named Player.
		if (usePlayerAsWight) myWight = GameObject.Find("Player");
	}
	
	public virtual IEnumerator OnTriggerEnter(Collider other) {
		if (!fired && (other.gameObject == myWight || Relations.Is(other.gameObject, new string[]{realtion}))) {
			// Set before the first yield, so entries during the delays cannot start the sequence
			// twice.
			fired = true;
			// Within a stage, the spawn comes before the destroy, so the destroy target's position
			// is still readable.
			if (instantiate1 != null) Instantiate(instantiate1, target1Transform.position, target1Transform.rotation);
			if (destroy1 != null) Destroy(destroy1);
			if (activate1 != null) {
				activate1.rigidbody.isKinematic = false;
				activate1.rigidbody.WakeUp();
			}
			// Flips useSpring on the object's HingeJoint, turning it off if on and on if off.
			if (switchSpringOnOff1 != null) if (((HingeJoint)switchSpringOnOff1.GetComponent(typeof(HingeJoint))).useSpring == true) ((HingeJoint)switchSpringOnOff1.GetComponent(typeof(HingeJoint))).useSpring = false; else ((HingeJoint)switchSpringOnOff1.GetComponent(typeof(HingeJoint))).useSpring = true;
			yield return new WaitForSeconds(delay);
			if (instantiate2 != null) Instantiate(instantiate2, target2Transform.position, target2Transform.rotation);
			if (destroy2 != null) Destroy(destroy2);
			if (activate2 != null) {
				activate2.rigidbody.isKinematic = false;
				activate2.rigidbody.WakeUp();
			}
			// switchSpringOnOff3 is never used.
			if (switchSpringOnOff2 != null) if (((HingeJoint)switchSpringOnOff2.GetComponent(typeof(HingeJoint))).useSpring == true) ((HingeJoint)switchSpringOnOff2.GetComponent(typeof(HingeJoint))).useSpring = false; else ((HingeJoint)switchSpringOnOff2.GetComponent(typeof(HingeJoint))).useSpring = true;
			yield return new WaitForSeconds(delay2);
			if (instantiate3 != null) Instantiate(instantiate3, target3Transform.position, target3Transform.rotation);
			if (destroy3 != null) Destroy(destroy3);
			if (activate3 != null) {
				activate3.rigidbody.isKinematic = false;
				activate3.rigidbody.WakeUp();
			}
			Destroy(gameObject);
		}
	}
}
