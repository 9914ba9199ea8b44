/*
 * Runs configurable actions on target objects when a collision, a trigger event or an incoming
 * hurt passes the configured actuator or hurt-type rules. Collision and trigger callbacks go
 * through TriggerFrom, which checks a cooldown, the impact speed and the actuator filters.
 * ReceiveHurt checks the cooldown and the hurt masks. Both start the TriggerTargets coroutine,
 * which stamps lastTriggerTime, waits startDelay, applies each enabled action to each target,
 * spawns the instantiates, plays a sound and can remove the component. TriggerHurt runs alongside
 * it with the same startDelay.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Big monster class connecting triggers to actions - quickly! For other objects!
/// </summary>
[System.Serializable]
public class AdvancedTrigger : MonoBehaviour, IHurt {
    // Trigger events
    public bool onTriggerEnter = true;
    public bool onTriggerStay;
    public bool onTriggerExit;
    // Actuators
    public bool playerActuator;
    public GameObject specificActuator;
    public string relationActuator;
    public bool rigidbodyActuator;
    public float minImpactSpeed;
    // Triggered by hurt
    public bool reactOnAnyHurt;
    /// <summary>
    /// The hurt types ReceiveHurt reacts to: a hurt matches when all its bits lie in this mask
    /// (Hurt.Is).
    /// </summary>
    public HurtType reactOnHurtType = HurtType.Thrown | HurtType.Blow | HurtType.Hit | HurtType.Fall | HurtType.ForceField | HurtType.Projectile;
    /// <summary>
    /// Only consulted when reactOnAnyHurt is set: then a hurt passes unless all its bits lie in
    /// this mask, and a hurt matching reactOnHurtType passes regardless of this mask.
    /// </summary>
    public HurtType dontReactOnHurtType = HurtType.Thrown | HurtType.Blow | HurtType.Hit | HurtType.Fall | HurtType.ForceField | HurtType.Projectile;
    // Cause hurt on the actuator
    public bool doHurt;
    public HurtType doHurtType = HurtType.Thrown | HurtType.Blow | HurtType.Hit | HurtType.Fall | HurtType.ForceField | HurtType.Projectile;
    // Target
    public float startDelay;
    public float inbetweenDelay;
    public bool actuatorIsTarget;
    public bool gameObjectIsTarget;
    public GameObject[] targets;
    // -- Actions

    // Object actions
    public bool destroy;
    public bool activatePhysics;
    public bool destroyJoint;
    public bool switchJointSpringOnOff;
    public bool switchJointLimitOnOff;
    public bool destroyCollider;
    public bool enableRenderer;
    public bool enableTargets;
    public bool sendMessageActivate;
    public bool sendMessageDeactivate;
    public string sendMessage = string.Empty;
    public float forceUp;
    public float forceRight;
    public float torque;
    public string triggerCreatureAction;
    public bool emitParticles;
    public bool playAnimation;
    /// <summary>
    /// -1 leaves each target's layer alone; any value of zero or more is assigned to every target's
    /// layer.
    /// </summary>
    [Layer("Don't change")] public int changeLayer = -1;
    // Instantiate
    public GameObject[] instantiates;
    public GameObject instantiatesPosition;
    public GameObject instantiatesPosition2;
    public InstantiatePositionMode instantiatePositionMode = InstantiatePositionMode.SelectRandom;
    [System.Serializable] public enum InstantiatePositionMode {Between, SelectRandom, CloserToPlayer}
    // Sound
    public GameObject soundPosition;
    public SoundTiming playSound;
    [System.Serializable] public enum SoundTiming {AfterDelay, BeforeDelay}
    private bool soundIsPlaying;
    // Extra
    private bool ready = true;
    public bool triggerOnlyOnce;
    public float inactiveFor;
    /// <summary>
    /// Starting at negative infinity makes the first cooldown check pass for any finite
    /// inactiveFor.
    /// </summary>
    private float lastTriggerTime = float.NegativeInfinity;
    // Any collision
    public virtual void OnCollisionEnter (Collision collision) {
    	// Fires for every collision regardless of the trigger-event flags; collision.rigidbody is
    	// null for colliders without a body, and TriggerFrom then skips the speed check.
    	TriggerFrom(collision.gameObject, collision.rigidbody);
    }
    // Trigger
    public virtual void OnTriggerEnter (Collider collider) {
        if (onTriggerEnter) TriggerFrom(collider.gameObject, collider.attachedRigidbody);
    }
    public virtual void OnTriggerStay (Collider collider) {
        if (onTriggerStay) TriggerFrom(collider.gameObject, collider.attachedRigidbody);
    }
    public virtual void OnTriggerExit (Collider collider) {
        if (onTriggerExit) TriggerFrom(collider.gameObject, collider.attachedRigidbody);
    }
    // HURT
    public virtual void OnDrawGizmos () {
        if (targets == null) return;
        // Draws a line to each target and a small arrowhead there. With a ray of (1,0,0),
        // Cross(ray, forward) is (0,-1,0), so the two arms end at target+(-1,-1,0) and
        // target+(-1,1,0).
        for (int v = 0; v < targets.Length; ++v) {
            if (!targets[v]) continue;
            Debug.DrawLine(transform.position, targets[v].transform.position);
            Vector3 ray = targets[v].transform.position - transform.position;
            ray.Normalize();
            Debug.DrawLine(targets[v].transform.position, targets[v].transform.position + Vector3.Cross(ray,Vector3.forward)- ray );
            Debug.DrawLine(targets[v].transform.position, targets[v].transform.position - Vector3.Cross(ray,Vector3.forward)- ray); }
    }
    public virtual HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType hurtType ) {
        // Cooldown: with inactiveFor 2 and a last trigger at 10 s, a hurt at 11.5 s gives 1.5,
        // which is not above 2, so it is ignored; a hurt at 12.1 s runs. Equal times, as within
        // one frame, never pass, even with inactiveFor 0.
        ready = Time.time - lastTriggerTime > inactiveFor;
        if (ready == true)
        if (( reactOnAnyHurt && !Hurt.Is(dontReactOnHurtType, hurtType)) || Hurt.Is(reactOnHurtType, hurtType)) {
            if (gameObjectIsTarget) {StartCoroutine(TriggerTargets(this.gameObject));}
            else {StartCoroutine(TriggerTargets(null));}
            return HurtResponse.None;
        }
        return HurtResponse.None;
  	}
    // Private TRIGGER
    public virtual void TriggerFrom (GameObject actuator, Rigidbody actuatorRigidbody) {
        ready = Time.time - lastTriggerTime > inactiveFor;
        if (!ready) return;
        // A collider on a child of a rigidbody counts as the rigidbody's object, so actuator
        // matching and the actuator-as-target option use the body's object.
        if (actuatorRigidbody) actuator = actuatorRigidbody.gameObject;
        // Actuator
		if (actuatorRigidbody) if (actuatorRigidbody.velocity.magnitude < minImpactSpeed) return;
        // Any one filter is enough, and Relations.Is is checked even when the other filters are
        // off.
        if (
			actuator == specificActuator || 
			( rigidbodyActuator == true && actuatorRigidbody ) || 
			( playerActuator == true && Reference.Player == actuator ) ||
			(	Relations.Is(actuator, relationActuator) )
		) {
            // actuatorIsTarget takes precedence over gameObjectIsTarget; with neither set, the
            // configured targets array is used.
            if (actuatorIsTarget) {StartCoroutine(TriggerTargets(actuator));}
			else if (gameObjectIsTarget) {StartCoroutine(TriggerTargets(this.gameObject));}
			else {StartCoroutine(TriggerTargets(null));}
            // TriggerHurt waits the same startDelay, so the hurt lands when the target actions
            // begin.
            if (doHurt == true) StartCoroutine(TriggerHurt(actuator));
        }
    }
    public virtual IEnumerator TriggerHurt (GameObject actuator) {
        yield return new WaitForSeconds (startDelay);
        Hurt.Apply (this, actuator, doHurtType);
    }
    // Trigger targets
    public virtual IEnumerator TriggerTargets ( GameObject overWriteTarget  ) {
        Rigidbody targetRb = null;
        // The override replaces the targets field itself, so later triggers that pass null act on
        // this object rather than on the original list.
        if (overWriteTarget) targets = new GameObject[] {overWriteTarget}; // Let us target the trigger actuator for example
        ready = false;
        // Stamped before any delay, so the cooldown counts from the trigger moment, not from when
        // the actions finish.
        lastTriggerTime = Time.time;
        // BeforeDelay plays at this object's position; AfterDelay plays later at the spawn
        // position.
        if (playSound == SoundTiming.BeforeDelay) PlaySound(transform.position);
        // Delay
        yield return new WaitForSeconds (startDelay);
        // When destroy is set, DestroyNicely takes the place of every other per-target action.
        // inbetweenDelay is waited after each non-null target, including the last; null entries
        // are skipped without waiting.
        foreach (GameObject target in targets) {
            if (target == null) continue;
            // Destroy or deactivate
            if (destroy == true) target.DestroyNicely();
            else {
                // Uses the target's own rigidbody, or else the one its collider is attached to,
                // such as a body on a parent; it stays null when neither exists, and the force
                // actions then skip the target.
                targetRb = null;
                if (target.rigidbody) targetRb = target.rigidbody;
                else if (target.collider && target.collider.attachedRigidbody) targetRb = target.collider.attachedRigidbody;
                // Makes a kinematic body simulate, and removes one FixedJoint so the body can move
                // freely.
                if (activatePhysics == true && targetRb != null) {
                    targetRb.isKinematic = false;
                    targetRb.WakeUp();
                    if (target.GetComponent(typeof(FixedJoint))) Destroy ((FixedJoint) target.GetComponent(typeof(FixedJoint)));
                } // ActivatePhysics
                // Joints
                if (destroyJoint == true && (HingeJoint) target.GetComponent(typeof(HingeJoint)) != null) Destroy((HingeJoint) target.GetComponent(typeof(HingeJoint)));
                // Toggles rather than sets, so each trigger flips the hinge's spring and limits.
                if ( switchJointSpringOnOff || switchJointLimitOnOff ) {
                    HingeJoint targetJoint = target.hingeJoint;
                    if (targetJoint) {
                        if ( switchJointSpringOnOff ) targetJoint.useSpring = !targetJoint.useSpring;
                        if ( switchJointLimitOnOff ) targetJoint.useLimits = !targetJoint.useLimits;
                        targetRb.Sleep(); targetRb.WakeUp(); // Need to wake up joint
                    }
                } // Joints switch
                // Destruction stuff:
                if (destroyCollider == true && (Collider) target.GetComponent(typeof(Collider)) != null) Destroy((Collider) target.GetComponent(typeof(Collider)));
                // Flips the renderer's enabled state on each trigger.
                if (enableRenderer == true) {
                    if (!target.renderer.enabled) target.renderer.enabled = true;
                    else                          target.renderer.enabled = false; // Toggle
                }
                if (sendMessageActivate == true) target.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
                if (sendMessageDeactivate == true) target.SendMessage("Deactivate", SendMessageOptions.DontRequireReceiver);
                // An empty string sends nothing; otherwise the message carries this collider's
                // PhysicsRoot as its argument.
                if (sendMessage != string.Empty) target.SendMessage(sendMessage, this.collider.PhysicsRoot(), SendMessageOptions.DontRequireReceiver);
                if (enableTargets == true) target.SetActive(true);
                if (enableTargets == true) target.SetActive(true);

                // Impulses act along world up and right, and torque about world Z; zero values
                // skip the call.
                if (forceUp != 0 && targetRb) targetRb.AddForce (Vector3.up * forceUp, ForceMode.Impulse);
                if (forceRight != 0 && targetRb) targetRb.AddForce (Vector3.right * forceRight, ForceMode.Impulse);
                if (torque != 0 && targetRb) targetRb.AddTorque (Vector3.forward * torque, ForceMode.Impulse);

                if (!string.IsNullOrEmpty(triggerCreatureAction)) target.SendMessage ("ExecuteAction", triggerCreatureAction, SendMessageOptions.DontRequireReceiver);

                // Starts emission on the target and on this object, each only if it has a
                // ParticleEmitter.
                if (emitParticles == true) {
                    if ((ParticleEmitter) target.GetComponent(typeof(ParticleEmitter)) ) target.particleEmitter.emit = true;
                    if ((ParticleEmitter) this.GetComponent(typeof(ParticleEmitter)) ) this.particleEmitter.emit = true;
                }

                if (playAnimation && target.animation) target.animation.Play();

                if (changeLayer >= 0) target.layer = changeLayer;
            } // End else
            yield return new WaitForSeconds (inbetweenDelay);
        }
        // Instantiates

        Vector3 pos = transform.position;
        Quaternion rot = Quaternion.identity;

        // With no position object, spawns use this transform's position and identity rotation;
        // with only the first position object, they use its pose.
        if (instantiatesPosition) {
			pos = instantiatesPosition.transform.position;
			rot = instantiatesPosition.transform.rotation;
		}
		
        if (instantiatesPosition && instantiatesPosition2) {
		float random = Random.value;
		// Between uses one random t for both position and rotation, so the rotation matches where
		// along the line the spawn lands.
		if (instantiatePositionMode == InstantiatePositionMode.Between) {
				pos = Vector3.Lerp(instantiatesPosition.transform.position, instantiatesPosition2.transform.position, random);
				rot = Quaternion.Lerp(instantiatesPosition.transform.rotation, instantiatesPosition2.transform.rotation, random);				
		}
		if (instantiatePositionMode == InstantiatePositionMode.SelectRandom) {
				// SelectRandom picks the second position for random values up to 0.5 and the first
				// otherwise.
				pos = random <= 0.5f ? instantiatesPosition2.transform.position : instantiatesPosition.transform.position;
				rot = random <= 0.5f ? instantiatesPosition2.transform.rotation : instantiatesPosition.transform.rotation;
		}
		if (instantiatePositionMode == InstantiatePositionMode.CloserToPlayer) {
			// CloserToPlayer picks the first position only when it is strictly nearer the player;
			// a tie goes to the second.
			if (	Vector3.Distance(instantiatesPosition.transform.position, Reference.Player.transform.position) 
			< Vector3.Distance(instantiatesPosition2.transform.position, Reference.Player.transform.position)) {
				pos = instantiatesPosition.transform.position;
				rot = instantiatesPosition.transform.rotation;	
			} else {
				pos = instantiatesPosition2.transform.position;
				rot = instantiatesPosition2.transform.rotation;
			} 
		} } // End 2 x position
		// Each spawned object that has a rigidbody gets the same impulses as the targets, and
		// inbetweenDelay is waited after each spawn.
		foreach (GameObject instantiate in instantiates) {
			GameObject instatiated = Instantiate(instantiate, pos, rot) as GameObject;	
            if (instatiated.rigidbody) {
                if (forceUp != 0) instatiated.rigidbody.AddForce (Vector3.up * forceUp, ForceMode.Impulse);
                if (forceRight != 0) instatiated.rigidbody.AddForce (Vector3.right * forceRight, ForceMode.Impulse);
                if (torque != 0) instatiated.rigidbody.AddTorque (Vector3.forward * torque, ForceMode.Impulse);
            }
            yield return new WaitForSeconds (inbetweenDelay);
		}
		
        // Sound
        if (playSound == SoundTiming.AfterDelay) PlaySound(pos);

        // Waits 0.1 s, then removes only this component; the GameObject and its other components
        // remain.
        if (triggerOnlyOnce == true) {
            yield return new WaitForSeconds (.1f);
            Destroy(this);
        }
    }
    public virtual void PlaySound(Vector3 pos) {
        // soundIsPlaying is set here and never reset, so each component plays its trigger sound at
        // most once.
        if (!soundIsPlaying) {
            soundIsPlaying = true;
            // When soundPosition is set, it overrides the passed position; a null source skips
            // positioning.
            ISoundSource audioSource = Sound.Play(this, "Trigger", 1f, 1f);
            if(audioSource != null)
            if (soundPosition) audioSource.SetPosition (soundPosition.transform.position);
            else audioSource.SetPosition(pos);
        }
    }
}
