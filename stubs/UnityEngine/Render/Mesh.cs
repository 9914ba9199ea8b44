// Stand-in for the Unity engine: Mesh (its vertex, triangle and colour arrays), MeshFilter and
// BoneWeight; nothing is drawn.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] vertexArray = new Vector3[0];
		int[] triangleArray = new int[0];
		Color[] colorArray = new Color[0];

		// the arrays are copied in and out, as Unity does
		public Vector3[] vertices {
			get { return (Vector3[])vertexArray.Clone (); }
			set { vertexArray = (Vector3[])value.Clone (); }
		}

		public int[] triangles {
			get { return (int[])triangleArray.Clone (); }
			set { triangleArray = (int[])value.Clone (); }
		}

		public Color[] colors {
			get { return (Color[])colorArray.Clone (); }
			set { colorArray = (Color[])value.Clone (); }
		}

		public int subMeshCount { get { return 1; } }

		public void Clear ()
		{
			vertexArray = new Vector3[0];
			triangleArray = new int[0];
			colorArray = new Color[0];
		}

		internal Bounds LocalBounds () { return Renderer.Enclose (vertexArray); }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh {
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public struct BoneWeight
	{
	}
}
