// Stand-in for the Unity engine: the renderers (Renderer, MeshRenderer, SkinnedMeshRenderer,
// SpriteRenderer, LineRenderer, TrailRenderer, ParticleRenderer, ClothRenderer); nothing is drawn,
// they keep their materials, switches and points, and compute bounds and visibility from the cameras.
// TextMesh and NetworkView are only named by the serializer's type table.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;
		internal bool seen;

		public bool enabled { get; set; } = true;

		public bool castShadows { get; set; } = true;

		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial {
			get { return shared.Length > 0 ? shared[0] : null; }
			set {
				if (shared.Length == 0)
					shared = new Material[1];
				shared[0] = value;
				instanced = false;
			}
		}

		public Material[] sharedMaterials {
			get { return (Material[])shared.Clone (); }
			set {
				shared = (Material[])value.Clone ();
				instanced = false;
			}
		}

		// as Unity does, the first read of material gives this renderer its own copies
		public Material material {
			get {
				if (!instanced) {
					for (var i = 0; i < shared.Length; i++)
						if (shared[i] != null)
							shared[i] = new Material (shared[i]) { name = shared[i].name + " (Instance)" };
					instanced = true;
				}
				return sharedMaterial;
			}
			set {
				sharedMaterial = value;
				instanced = true;
			}
		}

		public Bounds bounds { get { return WorldBounds (); } }

		public bool isVisible { get { return enabled && gameObject.activeInHierarchy && Camera.Sees (this); } }

		internal virtual Bounds WorldBounds () { return new Bounds (transform.position, Vector3.zero); }

		internal static Bounds Enclose (Vector3[] points)
		{
			if (points.Length == 0)
				return new Bounds ();
			var b = new Bounds (points[0], Vector3.zero);
			foreach (var p in points)
				b.Encapsulate (p);
			return b;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds WorldBounds ()
		{
			var filter = GetComponent<MeshFilter> ();
			if (filter == null || filter.sharedMesh == null)
				return base.WorldBounds ();
			Bounds local = filter.sharedMesh.LocalBounds ();
			Vector3 min = local.min, max = local.max;
			var corners = new Vector3[8];
			for (var i = 0; i < 8; i++)
				corners[i] = transform.TransformPoint (new Vector3 ((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
			return Enclose (corners);
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public sealed class SpriteRenderer : Renderer
	{
	}

	public sealed class ClothRenderer : Renderer
	{
	}

	public sealed class LineRenderer : Renderer
	{
		internal Vector3[] positions = { Vector3.zero, Vector3.forward };
		internal float startWidth = 1f, endWidth = 1f;
		internal Color startColor = Color.white, endColor = Color.white;

		public bool useWorldSpace { get; set; } = true;

		public void SetVertexCount (int count) { Array.Resize (ref positions, count); }

		public void SetPosition (int index, Vector3 position) { positions[index] = position; }

		public void SetWidth (float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors (Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}

		internal override Bounds WorldBounds ()
		{
			return Enclose (useWorldSpace ? positions : Array.ConvertAll (positions, p => transform.TransformPoint (p)));
		}
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;

		public float startWidth { get; set; } = 1f;

		public float endWidth { get; set; } = 1f;

		public bool autodestruct { get; set; }
	}

	public sealed class ParticleRenderer : Renderer
	{
		internal override Bounds WorldBounds ()
		{
			var emitter = GetComponent<ParticleEmitter> ();
			if (emitter == null || emitter.particleCount == 0)
				return base.WorldBounds ();
			return Enclose (emitter.WorldPositions ());
		}
	}

	public sealed class TextMesh : Component { }

	public sealed class NetworkView : Behaviour { }
}
