// Stand-in for Unity's Standard Assets MeshCombineUtility: a small working replacement that merges
// meshes into one, each instance's vertices moved by its matrix (triangle lists only; strips are
// not made).
using System.Collections.Generic;
using UnityEngine;

public class MeshCombineUtility
{
	public struct MeshInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public static Mesh Combine (MeshInstance[] combines, bool generateStrips)
	{
		var vertices = new List<Vector3> ();
		var triangles = new List<int> ();
		var colors = new List<Color> ();
		foreach (var combine in combines) {
			if (combine.mesh == null)
				continue;
			var offset = vertices.Count;
			var meshVertices = combine.mesh.vertices;
			foreach (var v in meshVertices)
				vertices.Add (combine.transform.MultiplyPoint (v));
			foreach (var t in combine.mesh.triangles)
				triangles.Add (t + offset);
			var meshColors = combine.mesh.colors;
			for (var i = 0; i < meshVertices.Length; i++)
				colors.Add (i < meshColors.Length ? meshColors[i] : Color.white);
		}
		var mesh = new Mesh ();
		mesh.name = "Combined Mesh";
		mesh.vertices = vertices.ToArray ();
		mesh.triangles = triangles.ToArray ();
		mesh.colors = colors.ToArray ();
		return mesh;
	}
}
