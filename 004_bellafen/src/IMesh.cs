/*
 * Mesh-like data of vertices, triangles and colors, with Clear and an underlying Object reference.
 */
using UnityEngine;

public interface IMesh {
	Vector3[] vertices { get; set; }
	int[] triangles { get; set; }
	Color[] colors { get; set; }
	
	void Clear();
	
	Object reference { get; }
}
