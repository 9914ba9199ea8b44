// Stand-in for the Unity engine: Transform, the position, rotation and scale of a GameObject
// in a parent-child hierarchy (world values worked out through the parents).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();
		Vector3 localPos = Vector3.zero, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		static Vector3 Mul (Vector3 a, Vector3 b) { return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z); }

		static Vector3 Div (Vector3 a, Vector3 b)
		{
			return new Vector3 (b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		public Vector3 localEulerAngles {
			get { return localRot.eulerAngles; }
			set { localRot = Quaternion.Euler (value); }
		}

		public Vector3 position {
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint (localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint (value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse (parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler (value); }
		}

		/// <summary>
		/// Scales multiply per axis and ignore rotation; Unity derives lossyScale from the full
		/// world matrix, so under a rotated, unevenly scaled parent the two differ.
		/// </summary>
		public Vector3 lossyScale { get { return parentTransform == null ? localScl : Mul (parentTransform.lossyScale, localScl); } }

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation (value); }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation (Vector3.right, value); }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation (Vector3.up, value); }
		}

		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS (position, rotation, lossyScale); } }

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Transform parent {
			get { return parentTransform; }
			set { SetParent (value, true); }
		}

		public void SetParent (Transform value, bool worldPositionStays)
		{
			if (value == parentTransform)
				return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			var wasActive = gameObject.activeInHierarchy;
			if (parentTransform != null)
				parentTransform.children.Remove (this);
			parentTransform = value;
			if (value != null)
				value.children.Add (this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				localScl = value == null ? scale : Div (scale, value.lossyScale);
			}
			Host.ActivationChanged (gameObject, wasActive);
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int index) { return children[index]; }

		/// <summary>
		/// A copy of the children is enumerated, so reparenting or destroying them inside foreach
		/// still visits each one; Unity's enumerator indexes the live children, where that skips
		/// some.
		/// </summary>
		public IEnumerator GetEnumerator () { return children.ToArray ().GetEnumerator (); }

		public Transform Find (string name)
		{
			var t = this;
			foreach (var part in name.Split ('/')) {
				t = t.children.Find (c => c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public Transform FindChild (string name) { return Find (name); }

		public Vector3 TransformPoint (Vector3 p)
		{
			var local = localPos + localRot * Mul (localScl, p);
			return parentTransform == null ? local : parentTransform.TransformPoint (local);
		}

		public Vector3 InverseTransformPoint (Vector3 p)
		{
			if (parentTransform != null)
				p = parentTransform.InverseTransformPoint (p);
			return Div (Quaternion.Inverse (localRot) * (p - localPos), localScl);
		}

		public Vector3 TransformDirection (Vector3 d) { return rotation * d; }

		public Vector3 InverseTransformDirection (Vector3 d) { return Quaternion.Inverse (rotation) * d; }

		public void Translate (Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.World ? translation : TransformDirection (translation);
		}

		public void Rotate (Vector3 eulerAngles, Space relativeTo = Space.Self)
		{
			var q = Quaternion.Euler (eulerAngles);
			if (relativeTo == Space.Self)
				localRot = localRot * q;
			else
				rotation = q * rotation;
		}

		public void Rotate (float x, float y, float z, Space relativeTo = Space.Self) { Rotate (new Vector3 (x, y, z), relativeTo); }

		public void LookAt (Transform target) { LookAt (target.position, Vector3.up); }

		public void LookAt (Vector3 worldPosition) { LookAt (worldPosition, Vector3.up); }

		public void LookAt (Vector3 worldPosition, Vector3 worldUp)
		{
			var direction = worldPosition - position;
			if (direction != Vector3.zero)
				rotation = Quaternion.LookRotation (direction, worldUp);
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// These are stored separately; in Unity they are linked, so setting offsetMin or offsetMax
		/// changes sizeDelta.
		/// </summary>
		public Vector2 sizeDelta { get; set; }
		public Vector2 anchorMin { get; set; }
		public Vector2 anchorMax { get; set; }
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
	}
}
