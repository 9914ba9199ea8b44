using UnityEngine;
using Boo.Lang;

/// <summary>
/// Only tests for player contact; no behaviour follows yet.
/// </summary>
public class ThornStick : MonoBehaviour {

	// Update is called once per frame
	public virtual void Update() {
	
	}

	public virtual void OnCollisionEnter(Collision collision) {
		if (collision.rigidbody && Relations.Is(collision.gameObject, new string[]{"player"})) {
		}
	}
}
