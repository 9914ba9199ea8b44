/*
 * A totem head whose light brightens while the hero is near and which fires its defence effect
 * after reloadTime seconds of nearness. Update tracks awake by squared distance, eases lerp
 * between the sleeping and awake tints, and counts shootimer until Fire resets both. An attack
 * removes its HingeJoint. Its first collision with a collider that has no rigidbody turns it into
 * an inert small stone.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

public class TotemHead : MonoBehaviour, IHurt {
	public GameObject defenceInstantiate;
	public GameObject defenceParticle;
	public GameObject myLight;
	private bool ready = true;
	private GameObject hero;
	private bool awake;
	public float wakeUpDistance = 5;
	public float lerp;
	public Color colorSleeping = Color.black;
	public Color colorAwake;
	private Color colorActual;
	private float shootimer;
	public float reloadTime = 4f;
	private bool readyToShoot = true;
	// Use this for initialization
	public virtual void Start() {
		if (hero == null) hero = GameObject.Find("Player");
		// The material's own tint is kept as the awake color before the light is darkened to
		// colorSleeping.
		colorAwake = myLight.renderer.material.GetColor("_TintColor");
		myLight.renderer.material.SetColor("_TintColor", colorSleeping);
	}
	
	// Update is called once per frame
	public virtual void Update() {
		if (!awake) if ((transform.position - hero.transform.position).sqrMagnitude<=wakeUpDistance) WakeMeUp();
		// The threshold is compared with the squared distance, so the default 5 means about 2.2
		// units.
		if (awake == true) if (!((transform.position - hero.transform.position).sqrMagnitude<=wakeUpDistance)) FallAsleep();
		if (awake == true && readyToShoot==true) if (!(lerp>=1)) {
				// lerp rises or falls at 1 per second, so a full fade takes one second.
				lerp += 1 * Time.deltaTime;
				colorActual = Color.Lerp(colorSleeping, colorAwake, lerp);
				myLight.renderer.material.SetColor("_TintColor", colorActual);
			}
		if (!awake)	if (!(lerp<=0)) {
				lerp -= 1 * Time.deltaTime;
				colorActual = Color.Lerp(colorSleeping, colorAwake, lerp);
				myLight.renderer.material.SetColor("_TintColor", colorActual);
			}
		// shootimer is not reset on falling asleep, so time spent near the hero adds up across
		// visits.
		if (shootimer<=reloadTime) if (awake == true) if (readyToShoot == true) {
					shootimer += 1 * Time.deltaTime;
					if (shootimer>=reloadTime) StartCoroutine_Auto(Fire());
				}

	}
	
	public virtual void WakeMeUp() { awake = true; }

	public virtual void FallAsleep() { awake = false; }

	public virtual IEnumerator Fire() {
		readyToShoot = false;
		// Clearing awake lets the next Update wake the head again if the hero is still in range.
		// With readyToShoot false, the light stays dark and the timer stays paused for the 1 s
		// cooldown.
		awake = false;
		if (defenceParticle != null) Instantiate(defenceParticle, transform.position + new Vector3(0,0,0), transform.rotation);
		if (defenceInstantiate != null) Instantiate(defenceInstantiate, transform.position + new Vector3(0,0,0), transform.rotation);
		myLight.renderer.material.SetColor("_TintColor", colorSleeping);
		lerp = 0;
		yield return new WaitForSeconds(1);
		readyToShoot = true;
		shootimer = 0;
	}

	public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType) {
		if (Hurt.Category(hurtType)>=(HurtType.Attack)) {
			Destroy((HingeJoint)gameObject.GetComponent(typeof(HingeJoint)));
			return HurtResponse.ItemDrop | HurtResponse.God;
		} else {
			return HurtResponse.None;
		}
	}

	public virtual IEnumerator OnCollisionEnter(Collision collision) {
		if ((!collision.rigidbody) && (ready == true)) {
			ready = false;
			yield return new WaitForSeconds(0.8f);
			if (defenceParticle != null) Instantiate(defenceParticle, transform.position + new Vector3(0,0,0), transform.rotation);
			if (defenceInstantiate != null) Instantiate(defenceInstantiate, transform.position + new Vector3(0,0,0), transform.rotation);
			Destroy(myLight);
			((Identity)(StrangeObject)gameObject.GetComponent(typeof(StrangeObject))).Id = "stonesmall";
			Destroy(this);	
		}
	}
}
