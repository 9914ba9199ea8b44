/*
 * Makes an object stick through a FixedJoint to what it hits: static colliders, Big objects,
 * hinged bodies and other stickers. A joint with no connected body fixes it in the world, and the
 * static collider it touched is then ignored and recorded so Detach can restore it. Hurts and hard
 * hits knock it loose with a random impulse and block re-attaching for a second, and pickup also
 * detaches it. With mustBeActivatedByHurt set, its StrangeObject Id stays empty until the first
 * hurt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sticker : MonoBehaviour, IHurt {
	public bool mustBeActivatedByHurt = false;
	[HideInInspector]
	public bool taken = false;
	protected bool ready = true;
	protected string oldIdentity;
	protected List<Collider> ignoredColliders = new List<Collider>();
	protected GameObject connectedBy;
	
	public void Start() {
		if (mustBeActivatedByHurt) {
			// The Id is stored and blanked here, and ReceiveHurt restores it on the first hurt;
			// this path expects a StrangeObject component.
			StrangeObject so = (StrangeObject)GetComponent(typeof(StrangeObject));
			oldIdentity = so.Id;
			so.Id = string.Empty;
		}
	}
	
	public void OnEnable() {
		ready = true;
	}
	
	public void OnDisable() {
		// Disabling puts the object on the default layer and removes its joint.
		gameObject.layer = 0;
		FixedJoint attachJoint = (FixedJoint)GetComponent(typeof(FixedJoint));
		if (attachJoint) {
			Destroy(attachJoint);
		}
	}
	
	public void OnPickup() {
		Detach();
		taken = true;
	}
	
	public void OnDrop() {
		taken = false;
	}
	
	public void OnAttached(GameObject other) {
		connectedBy = other;
	}
	
	public IEnumerator ApplyDamage() {
		// Carried stickers are not knocked off.
		if (taken) {
			yield break;
		}
		ready = false;
		Detach();
		// The impulse waits for the next physics step, after Detach has removed the joint.
		yield return new WaitForFixedUpdate();
		// The impulse has an x of -10 to 10 and a y of 20, plus a spin of up to 150 either way.
		rigidbody.AddForce(10 * UnityEngine.Random.Range(-1f, 1f), 20, 0, ForceMode.Impulse);
		rigidbody.AddTorque(0, 0, 150 * UnityEngine.Random.Range(-1f, 1f), ForceMode.Impulse);
		yield return new WaitForSeconds(1);
		ready = true;
	}
	
	public void OnCollisionEnter(Collision collision) {
		if (!ready) {
			return;
		}	
		FixedJoint attachJoint = (FixedJoint)GetComponent(typeof(FixedJoint));
		if (attachJoint || rigidbody.isKinematic) {
			// Only hits above 40 from a non-sticker rigidbody knock it off. Other hits on a
			// world-fixed sticker from static colliders just make it ignore that collider.
			if (collision.relativeVelocity.magnitude > 40 && collision.rigidbody!=null && !Relations.Is(collision.gameObject, "Sticker")) {
				StartCoroutine(ApplyDamage());
			} else if(attachJoint && !attachJoint.connectedBody && !collision.rigidbody) {
				IgnoreCollider(collision.collider);
			}
		} else {
			bool shouldAttach = false;
			if (!collision.rigidbody) {
				shouldAttach = true;
			} else if (Relations.Is(collision.gameObject, "Sticker")) {
				if (!attachJoint || (attachJoint.connectedBody && !attachJoint.connectedBody.gameObject.activeInHierarchy)) {
					FixedJoint collisionFixedJoint = (FixedJoint)collision.gameObject.GetComponent(typeof(FixedJoint));
					// Skips a sticker whose joint already holds this one, so two stickers do not
					// join each other.
					if (!collisionFixedJoint || collisionFixedJoint.connectedBody != rigidbody) {
						shouldAttach = true;
					}
				}
			} else if(Relations.Is(collision.gameObject, "Big")) {
				shouldAttach = true;
			} else if (collision.gameObject.hingeJoint) {
				shouldAttach = true;
			}
			if (shouldAttach) {
				// The other object's OnAttached can record this one as connectedBy, which its own
				// Detach uses to remove this joint.
				collision.gameObject.SendMessage("OnAttached", gameObject, SendMessageOptions.DontRequireReceiver);
				if (!attachJoint) {
					attachJoint = (FixedJoint)gameObject.AddComponent(typeof(FixedJoint));
				}
				if (collision.rigidbody) {
					attachJoint.connectedBody = collision.rigidbody;
				} else {
					attachJoint.connectedBody = null;
					IgnoreCollider(collision.collider);
				}
				attachJoint.anchor = Vector3.zero;
			}
		}
	}
	
	public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type) {
		HurtType thisHurtType = type;
		switch (thisHurtType) {
		case HurtType.SafeImpact:
			return HurtResponse.Ignored;
		default:
			StartCoroutine(ApplyDamage());
			StrangeObject so = (StrangeObject)gameObject.GetComponent(typeof(StrangeObject));
			if (so.Id == string.Empty) {
				so.Id = oldIdentity;
			}
			return HurtResponse.GraphicsDisabled;
		}
	}
	
	public void Detach() {
		FixedJoint attachJoint = (FixedJoint)GetComponent(typeof(FixedJoint));
		if (attachJoint) {
			Destroy(attachJoint);
		}
		if (connectedBy) {
			Joint joint = (Joint)connectedBy.GetComponent(typeof(Joint));
			// Only a joint on the other object that points at this rigidbody is removed.
			if (joint && joint.connectedBody == rigidbody) {
				Destroy(joint);
				connectedBy = null;
			}
		}
		if (rigidbody.isKinematic) {
			rigidbody.isKinematic = false;
		}
		UnignoreAll();
	}
	
	public void IgnoreCollider(Collider other) {
		// The ignore lasts indefinitely, until UnignoreAll lifts it.
		IgnoreCollision.For(collider, other, float.PositiveInfinity);
		ignoredColliders.Add(other);
	}
	
	public void UnignoreAll() {
		foreach (Collider other  in  ignoredColliders) {
			IgnoreCollision.Nomore(collider, other);
		}
		ignoredColliders.Clear();
	}
}
