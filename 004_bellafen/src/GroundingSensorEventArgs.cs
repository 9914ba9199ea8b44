/*
 * Carries a ground candidate or a change of ground: its type, its root object and its collider.
 * During arbitration listeners call Reject to clear Accepted, which starts out true.
 */
using UnityEngine;
using System;

public class GroundingSensorEventArgs : EventArgs, ITargetEventArgs {

	public GroundingSensorEventArgs(string type, GameObject ground, Collider collider) {
		GroundType = type;
		Ground = ground;
		Collider = collider;
		Accepted = true;
	}

	public string GroundType {
		get;
		protected set;
	}
	public GameObject Ground {
		get;
		protected set;
	}
	public Collider Collider {
		get;
		protected set;
	}

	// Pending
	public bool Accepted {
		get;
		protected set;
	}

	/// <summary>
	/// Exposes the ground object to consumers that work through ITargetEventArgs.
	/// </summary>
	public GameObject Target {
		get {
			return Ground;
		}
	}

	public void Reject() {
		Accepted = false;
	}
}
