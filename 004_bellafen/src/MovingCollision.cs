/*
 * Moves a throwable object onto a separate collision layer while it flies fast, and back to its
 * original layer once it slows or is picked up. watchOutMask lists the layers that the colliding
 * layer collides with but the original layer does not.
 */
using UnityEngine;

public class MovingCollision : MonoBehaviour {
	
	public Layer collidingLayer;
	
	protected int initialLayer;
	protected int watchOutMask;
	/// <summary>
	/// These are squared speeds. The object restores below 10 units per second and switches above
	/// 13. Between the two, the layer is left as it is.
	/// </summary>
	protected float restoreVelocitySqr = 100f;
	protected float collideVelocitySqr = 169f;
	
	protected void Awake() {
		initialLayer = gameObject.layer;
		LayerMask initialDefault = gameObject.DefaultLayerMask();
		LayerMask collidingDefault = ((int)collidingLayer).DefaultLayerMask();
		// The layer switch is refused while the object overlaps any of these layers, so it never
		// starts inside something it would newly collide with.
		watchOutMask = ~(int)initialDefault & (int)collidingDefault;
	}
	
	protected void OnThrow() {
		gameObject.layer = (int)collidingLayer;
	}
	protected void OnPickup() {
		gameObject.layer = initialLayer;
	}
	
	protected void FixedUpdate() {
		if(rigidbody == null) {
			return;
		}
		
		float velocitySqr = rigidbody.velocity.sqrMagnitude;
		if(velocitySqr < restoreVelocitySqr && gameObject.layer != initialLayer) {
			gameObject.layer = initialLayer;
		}
		else if(velocitySqr > collideVelocitySqr && gameObject.layer != (int)collidingLayer) {
			Bounds bounds = collider.bounds;
			// The overlap sphere uses the larger of the x and y extents as its radius, so it
			// covers the collider's outline in the xy plane.
			float radius = Mathf.Max(bounds.extents.x, bounds.extents.y);
			if(Physics.OverlapSphere(bounds.center, radius, watchOutMask).Length == 0) {
				gameObject.layer = (int)collidingLayer;
			}
		}
	}
}
