/*
 * Models a pine cone that hooks onto a Branch on its first collision and falls off when hit hard,
 * touched by the player, moved too fast, picked up or hurt. A SpikeTrap hurt, or a Burn hurt when
 * destroyedBySpearTrap is set, replaces the cone with a destroyed prefab whose particles inherit
 * part of its motion.
 */
using System;
using System.Collections;
using UnityEngine;

public class Pine : MonoBehaviour, IHurt {
	public bool ready = true;
	public int detachVelocity = 5;
	public GameObject pineDestroyed;
	public bool destroyedBySpearTrap = false;
	public HingeJoint attachJoint;
	
	public void Start() {
		// Picks up any hinge already set in the scene; later checks on attachJoint read false once
		// Unity has destroyed the joint.
		attachJoint = gameObject.GetComponent<HingeJoint>();
	}
	
	public void Update() {
		if(attachJoint) {
			if(rigidbody.velocity.magnitude>detachVelocity) {
				ApplyDamage();
			}
		}
	}
	
	public void OnPickup() {
		if(attachJoint) {
			Destroy(attachJoint);
		}
	}
	
	public void OnCollisionEnter(Collision collision) {
		if (collision.relativeVelocity.magnitude > 40 || Relations.Is(collision.gameObject, "player")) {
			if(attachJoint) {
				ApplyDamage();
			}
		}
		// ready is never set back, so only the first collision can attach the cone.
		if(!ready) {
			return;
		}
		ready = false;
		if(Relations.Is(collision.gameObject, "Branch")) {
			if(!attachJoint) {
				attachJoint = gameObject.AddComponent<HingeJoint>();
        	    attachJoint.anchor = new Vector3(0, -0.3f, 0);
            	attachJoint.axis = Vector3.forward;
				attachJoint.useSpring = true;
				// JointSpring is a struct, so it is copied, edited and assigned back.
				JointSpring spring = attachJoint.spring;
				spring.damper = 5;
				attachJoint.spring  = spring;
			}
			attachJoint.connectedBody = collision.rigidbody;
			attachJoint.enableCollision = true;
			attachJoint.enableCollision = false;
		}
	}
	
	public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type) {
		// Every hurt detaches the cone before the checks below run.
		ApplyDamage();
		if (destroyedBySpearTrap && Hurt.Category(type) == HurtType.Burn) {
			StartCoroutine(DestroyPine());
		}
		if (type == HurtType.SpikeTrap) {
			StartCoroutine(DestroyPine());
		}
		return HurtResponse.Ignored;
	}
	
	public IEnumerator DestroyPine() {
		// The short wait moves the swap to a later frame.
		yield return new WaitForSeconds(0.01f);
		GameObject instantiated  = (GameObject)UnityEngine.Object.Instantiate(pineDestroyed, transform.position+new Vector3(0, 0, 0), transform.rotation);
		Component[] emitters = null;
    	emitters = instantiated.GetComponentsInChildren(typeof(ParticleEmitter));
		for (int i = 0; i <  emitters.Length; i++) {
			ParticleEmitter partEmitter = (ParticleEmitter) emitters[i];
			Vector3 worldVelocity = partEmitter.particleEmitter.worldVelocity;
			// Particles take 30 percent of the cone's x speed and three quarters of their own y
			// speed, so a cone moving at 10 gives them 3. Their random angular velocity is
			// multiplied by 10.
			worldVelocity.x = rigidbody.velocity.x * 0.3f;
			worldVelocity.y = worldVelocity.y * 0.75f;
			partEmitter.particleEmitter.worldVelocity = worldVelocity;
			(partEmitter.particleEmitter).rndAngularVelocity = (partEmitter.particleEmitter).rndAngularVelocity * 10;
		}
		UnityEngine.Object.Destroy(gameObject);
	}
	
	public void ApplyDamage() {
		if(attachJoint) {
			UnityEngine.Object.Destroy(attachJoint);
		}
		
	}
}
