using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 618

namespace bellafen.CauseAndEffect {
	
	/// <summary>
	/// Base for all causes. Subclasses check their own conditions and call Trigger, which applies
	/// the cooldown and the run-once rule.
	/// </summary>
	public class Cause : MonoBehaviour {

		// Config
		public Effects[] effects;
		public bool triggerOnlyOnce;
		/// <summary>
		/// Cooldown in seconds after each trigger. For example, with inactiveFor 2 and a trigger at
		/// 5s, further triggers are ignored until 7s. lastTriggerTime starts at negative infinity,
		/// so the first trigger always passes.
		/// </summary>
		public float inactiveFor;

		// State
		protected float lastTriggerTime = float.NegativeInfinity;

		// ------- Causes -------

		// Subclasses are responsible for checking input conditions and calling Trigger

		protected void Trigger(params GameObject[] actuators) {
			// Check for timeout
			if (lastTriggerTime + inactiveFor > Time.time) return;

			// Trigger effects on output list
			lastTriggerTime = Time.time;
			foreach (var effect in effects) {
				// Empty slots in the effects array are skipped.
				if (effect == null) continue;
				effect.Trigger(actuators);
			}

			// Destroy if only trigger once
			if (triggerOnlyOnce) {
				// Removes only this component, not its GameObject. Coroutines already started by
				// the effects keep running on their own components.
				Destroy(this);
			}
		}
	}

	// ------- Effects -------

	public class Effect : MonoBehaviour {

		// Called for each target
		public virtual void Trigger(Effects collection, GameObject[] targets) {
			foreach (var target in targets) {
				Trigger(collection, target);
			}
		}

		// Called for each target
		public virtual void Trigger(Effects collection, GameObject target) {}

	}

	/// <summary>
	/// Individual configuration for effect collections.
	/// </summary>
	public class Effects : MonoBehaviour {

		public enum TargetsType {
			Actuator,			// Target cause is the target
			Self,				// Self is the target
			Targets,			// Target is the target list
		}

		public TargetsType targetsType = TargetsType.Actuator;
		public Group[] groups = { new Group() };

		[System.Serializable]
		public class Group {
			public float startDelay;
			public float inbetweenDelay;
			public Effect[] effects;
		}
		public GameObject[] targets;
		public bool triggerOnlyOnce = false;

		// Set by Trigger and used in coroutine to destroy after last group
		protected int runningGroups = 0;

		public void Trigger(GameObject[] actuators) {
			GameObject[] realTargets = actuators;
			if (targetsType == TargetsType.Self) {
				realTargets = new GameObject[] { this.gameObject };
			}
			else if (targetsType == TargetsType.Targets) {
				realTargets = targets;
			}

			// Added for all groups before any coroutine starts. A group with no delays runs to its
			// end inside StartCoroutine, and counting per group would let the count reach zero
			// before later groups start. Overlapping triggers add up, so the destroy waits for
			// every run.
			runningGroups += groups.Length;
			foreach (var group in groups) {
				StartCoroutine(TriggerCoroutine(group, realTargets));
			}
		}

		/// <summary>
		/// One coroutine per group. startDelay waits once, and inbetweenDelay waits after every
		/// target, including the last. With startDelay 1, inbetweenDelay 0.5 and 3 targets, effects
		/// fire at 1, 1.5 and 2, and the group ends at 2.5.
		/// </summary>
		protected System.Collections.IEnumerator TriggerCoroutine(Group group, GameObject[] triggerTargets) {
			if (group.startDelay > 0)
				yield return new WaitForSeconds(group.startDelay);

			foreach (var target in triggerTargets) {
				// Null targets are skipped without waiting the in-between delay.
				if (target == null) continue;
				foreach (var effect in group.effects) {
					if (effect == null) continue;
					effect.Trigger(this, target);
				}
				if (group.inbetweenDelay > 0)
					yield return new WaitForSeconds(group.inbetweenDelay);
			}

			runningGroups--;
			if (triggerOnlyOnce && runningGroups == 0) {
				DestroyAfterUse();
			}
		}

		protected void DestroyAfterUse() {
			// Destroy the effects and effect collections,
			// but not the gameobject the scripts were attached to
			// since that might contain more than the causeffect scripts.
			Destroy(this);
			foreach (var group in groups) {
				foreach (var effect in group.effects) {
					Destroy(effect);
				}
			}
		}

		protected void OnEnable() {
			// Coroutines stopped by deactivating the object never reach their decrement, so the
			// count restarts from zero.
			runningGroups = 0;
		}

	}

}
