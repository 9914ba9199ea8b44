/*
 * An enemy totem that wakes when the hero comes near, then loses one eye, then the other, then
 * itself to successive attacks. Update checks the distance until the totem is awake. ReceiveHurt
 * counts hitpoints down and starts FreeEye1, FreeEye2 or Die according to the value reached. Those
 * coroutines release a kinematic splinter, or the totem itself, to physics and spawn the optional
 * effects.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

public class TotemGuard : MonoBehaviour, IHurt {
	public int hitpoints = 3;
	public int spawnNumber = 1;
	public GameObject defenceInstantiate;
	public GameObject damageInstantiate;
	public GameObject defenceParticle;
	public GameObject damageParticle;
	public GameObject eye1;
	public GameObject eye2;
	public GameObject Splinter1;
	public GameObject Splinter2;
	public GameObject hero;
	public bool awake;
	public float wakeUpDistance = 15.1f;
	// Use this for initialization
	public virtual void Start() {
		if (hero == null) hero = GameObject.Find("Player");
	}
	
	// Update is called once per frame
	public virtual void Update() {
		// sqrMagnitude is the squared distance, so the default 15.1 wakes the totem within about
		// 3.9 units.
		if (!awake) if ((transform.position - hero.transform.position).sqrMagnitude<=wakeUpDistance) WakeMeUp();

	}

	public virtual void WakeMeUp() {
		awake = true;
		eye1.particleEmitter.emit = true;
		eye2.particleEmitter.emit = true;
		audio.Play();
	}
	
	public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType) {
		// With the default 3 hitpoints, the first attack only returns Stop. The second frees eye
		// 1, the third frees eye 2 and the fourth starts Die. Later hits fall below -1 and return
		// Stop again.
		if (Hurt.Category(hurtType)>=(HurtType.Attack)) {
			hitpoints--;
			switch (hitpoints) {
			case 1:
				StartCoroutine_Auto(FreeEye1());
				break;
			case 0:
				StartCoroutine_Auto(FreeEye2());
				break;
			case -1:
				StartCoroutine_Auto(Die());
				return HurtResponse.ItemDrop | HurtResponse.God;
			}
			return HurtResponse.Stop;
		} else {
			return HurtResponse.None;
		}
	}
	
	/// <summary>
	/// Spawns the defence effects at the eye still standing: eye 1 while hitpoints are 2 or 1, eye
	/// 2 at 0. Any other value spawns nothing.
	/// </summary>
	public virtual void Defence() {
		switch (hitpoints) {
		case 2:
		case 1:
			if (defenceInstantiate != null) Instantiate(defenceInstantiate, eye1.transform.position, transform.rotation);
			if (defenceParticle != null) Instantiate(defenceParticle, eye1.transform.position, transform.rotation);
			break;
		case 0:
			if (defenceInstantiate != null) Instantiate(defenceInstantiate, eye2.transform.position, transform.rotation);
			if (defenceParticle != null) Instantiate(defenceParticle, eye2.transform.position, transform.rotation);
			break;
		}


	}
	

	public virtual IEnumerator FreeEye1() {
		yield return new WaitForSeconds(0.1f);
		Splinter1.rigidbody.isKinematic = false;
		Splinter1.rigidbody.AddRelativeForce(-130, 0, 0);
		Destroy(eye1);
		if (damageInstantiate != null) Instantiate(damageInstantiate, eye1.transform.position, transform.rotation);
		if (damageParticle != null) Instantiate(damageParticle, eye1.transform.position, transform.rotation);
	}

	public virtual IEnumerator FreeEye2() {
		yield return new WaitForSeconds(0.1f);
		Splinter2.rigidbody.isKinematic = false;
		Splinter2.rigidbody.AddRelativeForce(-130, 0, 0);
		Destroy(eye2);
		if (damageInstantiate != null) Instantiate(damageInstantiate, eye2.transform.position, transform.rotation);
		if (damageParticle != null) Instantiate(damageParticle, eye2.transform.position, transform.rotation);
	}

	public virtual IEnumerator Die() {
		yield return new WaitForSeconds(0.5f);
		// As a trigger, the body stops colliding; once non-kinematic, it moves under physics until
		// it is removed five seconds later.
		gameObject.collider.isTrigger = true;
		gameObject.rigidbody.isKinematic = false;
		gameObject.rigidbody.AddForce(0, 1, 0);
		yield return new WaitForSeconds(5f);
		Destroy(gameObject);
	}
}
