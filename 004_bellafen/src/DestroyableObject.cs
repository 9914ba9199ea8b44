/*
 * Makes an object breakable by one hurt type, piece by piece. In Awake, the child transforms whose
 * names start with destroyName are gathered into a stack. Each hit of the matching type removes
 * one piece, then uses up one additionalHitpoints. After that, the whole object is used and the
 * hit is reported as Absorbed. With detach set, a removed piece becomes loose physics debris
 * instead of being destroyed outright.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;


public class DestroyableObject : MonoBehaviour, IHurt {
	
	
	protected Stack<Transform> hitpoints;
	protected int targetLayer = 16;
	
	public string destroyName;
	public HurtType reactTo;
	public int additionalHitpoints;
	public bool detach;
	public float detachForce;
	
	protected void Awake() {
		if(!String.IsNullOrEmpty(destroyName)) {
			// The name is escaped and anchored at the start, so it matches as a literal prefix.
			string pattern = String.Format(@"^{0}", Regex.Escape(destroyName));
			Regex comparer = new Regex(pattern);
			
			Transform[] points = transform.FindAllInChildren(comparer);
			Array.Sort(points, (Transform x, Transform y) => {
				return x.name.CompareTo(y.name);
			});
			// The sort is by name, and the sorted list is reversed before it goes into the stack.
			// The alphabetically first piece therefore ends up on top: Part_01 is popped before
			// Part_02.
			hitpoints = new Stack<Transform>(((IEnumerable<Transform>)points).Reverse());
		}
	}
	
	public HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType type) {
		// this == null catches a component that Unity has already destroyed.
		if(type != reactTo || this == null) {
			return HurtResponse.Ignored;
		}
		
		if(hitpoints != null && hitpoints.Count > 0) {
			UseHitpoint(hitpoints.Pop());
		}
		else if(additionalHitpoints > 0) {
			additionalHitpoints--;
		}
		else {
			UseHitpoint(transform);
			return HurtResponse.Absorbed;
		}
		
		return HurtResponse.HurtLatched;
	}
	
	protected void UseHitpoint(Transform tf) {
		if(detach) {
			UseRecursive(tf);
			// A hitpoint node with no renderer of its own is destroyed after its children have
			// been released, and a rendered node stays as debris.
			if(tf.renderer == null) {
				Destroy(tf.gameObject);
			}
		}
		else {
			Destroy(tf.gameObject);
		}
	}
	
	/// <summary>
	/// Walks tf and all its descendants. Every rendered node gets a Rigidbody and a StrangeObject
	/// with limitPosition on, is unparented and pushed away from the object's root. Any node with a
	/// collider is moved to layer 16.
	/// </summary>
	protected void UseRecursive(Transform tf) {
		if(tf.renderer != null) {
			if(tf.rigidbody == null) {
				tf.gameObject.AddComponent<Rigidbody>();
			}
			StrangeObject strange = tf.GetComponent<StrangeObject>();
			if(strange == null) {
				strange = tf.gameObject.AddComponent<StrangeObject>();
			}
			strange.limitPosition = true;
			tf.parent = null;
			Vector2 dirVector;
			if(tf != transform && tf.position != transform.position) {
				dirVector = (tf.position - transform.position).normalized;
			}
			else {
				// The integer overload of Random.Range excludes the maximum, so x is -1 or 0. The
				// fallback push is therefore up-left or straight up.
				dirVector = new Vector2(UnityEngine.Random.Range(-1, 1), 1).normalized;
			}
			tf.rigidbody.AddForce(dirVector * detachForce, ForceMode.Impulse);
			tf.gameObject.AddComponent<DestroyOnInvisible>();
		}
		if(tf.collider != null) {
			tf.gameObject.layer = targetLayer;
		}
		
		// The child list is copied first, because UseRecursive unparents children and would
		// otherwise change the collection during the loop.
		foreach(Transform child in tf.Cast<Transform>().ToArray()) {
			UseRecursive(child);
		}
	}
}
