using UnityEngine;

namespace Bellafen.ColliderVisualizer
{
	/// <summary>
	/// Base class that can be used to check the type of visualizer.
	/// </summary>
	public class ColliderVisual : MonoBehaviour
	{
		public static bool visualEnabled = true;

		public static UnityEngine.Material ColliderMaterial;
		public static UnityEngine.Material TriggerMaterial;

		public static System.Action ForceUpdate;

		public Transform target;
		public Transform child;

		public virtual void Initialize (Collider coll, Transform child)
		{
			this.target = coll.transform;
			this.child = child;

			Update ();
		}

		protected void OnEnable () {
			// ForceUpdate lets code outside this class refresh every active visual at once, for
			// example after visualEnabled changes.
			ForceUpdate += Update;
		}

		protected void OnDisable () {
			ForceUpdate -= Update;
		}

		protected virtual void Update () { }
	}

	/// <summary>
	/// Generic collider visualizer.
	/// </summary>
	[ExecuteInEditMode]
	public class ColliderVisual<TCollider> : ColliderVisual
		where TCollider : Collider
	{
		public TCollider targetCollider;

		public override void Initialize (Collider coll, Transform child)
		{
			// The result is null when the collider type does not match; the next Update then
			// destroys this visual.
			this.targetCollider = coll as TCollider;

			base.Initialize (coll, child);
		}

		protected virtual void UpdateChild () { }

		protected override void Update ()
		{
			if (this.targetCollider == null || this.target == null) {
				// When the collider or its object is gone, the visual removes itself.
				// DestroyImmediate is used because this can run in edit mode.
				DestroyImmediate (this.gameObject);
				return;
			}

			// Disable visual when collider or object is disabled, or
			// when a renderer is attached
			if (!visualEnabled ||
			    !this.targetCollider.enabled ||
			    !this.target.gameObject.activeInHierarchy ||
			    (this.target.renderer != null && this.target.renderer.enabled)) {
				if (this.child.gameObject.activeSelf) {
					this.child.gameObject.SetActive (false);
				}
				return;
			}
			
			// Enable child when it's disabled
			if (!this.child.gameObject.activeSelf) {
				this.child.gameObject.SetActive (true);
			}
			
			// Set material
			var material = this.targetCollider.isTrigger ? TriggerMaterial : ColliderMaterial;
			if (this.child.renderer.sharedMaterial != material) {
				this.child.renderer.sharedMaterial = material;
			}
			
			// Sync layer
			this.child.gameObject.layer = this.target.gameObject.layer;
			
			// Transform
			this.transform.localPosition = this.target.position;
			this.transform.localRotation = this.target.rotation;
			this.transform.localScale = this.target.lossyScale;

			UpdateChild ();
		}

	}

	/// <summary>
	/// Visualizer for box collider. Spawned for BoxColliders by ColliderVisualState.
	/// </summary>
	public class BoxColliderVisual : ColliderVisual<BoxCollider>
	{
		protected override void UpdateChild ()
		{
			child.localPosition = this.targetCollider.center;
			child.localScale = this.targetCollider.size;
		}
	}
	
	/// <summary>
	/// Visualizer for sphere collider. Spawned for SphereColliders by ColliderVisualState.
	/// </summary>
	public class SphereColliderVisual : ColliderVisual<SphereCollider>
	{
		protected override void UpdateChild ()
		{
			// We need to adjust for lossy scale here because we can't have non-uniform scaling.
			var parentScale = transform.localScale;
			// The child needs uniform scale, so the largest axis is used. For example, a scale of
			// (1,3,2) becomes 3 on every axis, matching how a sphere collider scales its radius.
			transform.localScale = Vector3.one * Mathf.Max (Mathf.Max (parentScale.x, parentScale.y), parentScale.z);
			
			this.child.localPosition = this.targetCollider.center;
			// A unit mesh is assumed: the diameter is radius × 2.
			this.child.localScale = Vector3.one * this.targetCollider.radius * 2f;
		}
	}

	/// <summary>
	/// Visualizer for capsule collider. Spawned for CapsuleColliders by ColliderVisualState.
	/// </summary>
	public class CapsuleColliderVisual : ColliderVisual<CapsuleCollider>
	{
		protected override void UpdateChild ()
		{
			this.child.localPosition = this.targetCollider.center;
			// A capsule mesh of diameter 1 and height 2 along Y is assumed.
			var diameter = this.targetCollider.radius * 2f;
			var length = Mathf.Max (this.targetCollider.height, diameter) * 0.5f;
			this.child.localScale = new Vector3 (diameter, length, diameter);
			switch (this.targetCollider.direction) {
			case 0:
				this.child.localRotation = Quaternion.Euler (0f, 0f, 90f);
				break;
			case 2:
				this.child.localRotation = Quaternion.Euler (90f, 0f, 0f);
				break;
			default:
				this.child.localRotation = Quaternion.identity;
				break;
			}
		}
	}

	/// <summary>
	/// Fallback mesh visual. Spawned for all other Colliders by ColliderVisualState.
	/// </summary>
	public class MeshColliderVisual : ColliderVisual<MeshCollider>
	{

	}
}
