/*
 * Runs a configurable set of effects on a list of GameObjects when a host MonoBehaviour triggers
 * it. The Trigger overloads ignore calls during the cooldown or with no targets, then start a
 * coroutine on the sender. The coroutine arms the cooldown, waits, applies the enabled effects to
 * each target in turn, then plays a sound, spawns prefabs and optionally removes the sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class TargetsMultiAction {
	public GameObject[] targets;
	public bool destroy;
	public bool activatePhysics;
	public bool destroyJoint;
	public bool toggleJointSpring;
	public bool toggleJointLimit;
	public bool destroyCollider;
	public bool sendMessageActivate;
	public bool sendMessageDeactivate;
	public float forceUp;
	public float forceRight;
	public string triggerCreatureAction;
	public GameObject[] instantiate;
	public Transform instantiatePosition;
	public Transform soundPosition;
	public bool triggerOnlyOnce;

	public float startDelay;
	public float inbetweenDelay;
	public float inactiveFor;
	/// <summary>
	/// Game time before which Trigger calls are ignored; zero lets the first call through.
	/// </summary>
	protected float inactiveUntil = 0;

	public void Trigger(MonoBehaviour sender) {
		Trigger(sender, targets);
	}

	public void Trigger(MonoBehaviour sender, GameObject target) {
		// A null target is rejected here because it would otherwise pass the array overload's
		// checks inside a one-element array.
		if(Time.time < inactiveUntil || target == null) return;
		Trigger(sender, new GameObject[]{target});
	}
	
	public void Trigger(MonoBehaviour sender, IEnumerable<GameObject> targets) {

		if((Time.time < inactiveUntil) || targets == null || targets.Count() == 0) return;
		// The coroutine runs on sender, so destroying sender stops any remaining steps.
		sender.StartCoroutine(TriggerCoroutine(sender, targets));
	}

	protected IEnumerator TriggerCoroutine(MonoBehaviour sender, IEnumerable<GameObject> targets) {
		if(inactiveFor > 0) {
			// The cooldown counts from the trigger, not from the end of the delays: with
			// inactiveFor 2 at time 10, calls are ignored until time 12.
			inactiveUntil = Time.time + inactiveFor;
		}
		if(startDelay > 0) {
			yield return new WaitForSeconds(startDelay);
		}
		foreach(GameObject target in targets) {
			if(destroy) {
				// Destroyed targets get no other effect and no inbetweenDelay wait.
				UnityEngine.Object.Destroy(target);
			} else {
				Rigidbody rb = target.rigidbody;
				if(rb != null) {
					if(activatePhysics) {
						rb.isKinematic = false;
					}
					if(forceUp != 0) {
						rb.AddForce(Vector3.up * forceUp, ForceMode.Impulse);
					}
					if(forceRight != 0) {
						rb.AddForce(Vector3.right * forceRight, ForceMode.Impulse);
					}
					if(destroyJoint) {
						// With destroyJoint set, the spring and limit toggles are skipped.
						UnityEngine.Object.Destroy(target.GetComponent<Joint>());
					} else {
						HingeJoint hj = target.GetComponent<HingeJoint>();
						if(hj != null) {
							if(toggleJointSpring) {
								hj.useSpring = !hj.useSpring;
							}
							if(toggleJointLimit) {
								hj.useLimits = !hj.useLimits;
								if(hj.useLimits) {
									hj.limits = hj.limits; // limit ("dirty") the hinge so it resets to limiting position, otherwise it will move beyond the limit up to the target angle
								}
							}
						}
					}
					// Wakes the body so these changes take effect even if it was sleeping.
					rb.WakeUp();
				}
				if(destroyCollider) {
					UnityEngine.Object.Destroy(target.collider);
				}
				if(sendMessageActivate) {
					target.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
				}
				if(sendMessageDeactivate) {
					target.SendMessage("Deactivate", SendMessageOptions.DontRequireReceiver);
				}
				if(!string.IsNullOrEmpty(triggerCreatureAction)) {
					target.SendMessage("ExecuteAction", triggerCreatureAction);
				}
				if(inbetweenDelay > 0f) {
					yield return new WaitForSeconds(inbetweenDelay);
				}
			}
		}
		ISoundSource source = Sound.Play(sender, "Trigger", 1f, 1f);
		if(source != null && soundPosition != null) {
			source.SetPosition(soundPosition.position);
		}
		Transform position = sender.transform;
		if(instantiatePosition != null) {
			position = instantiatePosition;
		}
		foreach(GameObject prefab in instantiate) {
			Containers.InstantiateAt(prefab, position);
		}
		if(triggerOnlyOnce) {
			// Destroy(sender) removes only that component, not its GameObject.
			yield return new WaitForSeconds(0.1f);
			UnityEngine.Object.Destroy(sender);
		}
	}
}
