using UnityEngine;
using System.Linq;

/// <summary>
/// Interface implemented by classes that can change their own meshes
/// </summary>
public interface IMesh {
	// The verticies that make up the mesh
	Vector3[] vertices { get; set; }
	// The triangles (made up of verticies)
	int[] triangles { get; set; }
	// The mesh's color
	Color[] colors { get; set; }
	// The object the changes were applied to
	Object reference { get; }
	// Makes a mesh empty
	void Clear();
}

/// <summary>
/// Dynamic mesh adapter for any mesh.
/// </summary>
public class MeshWrapper : IMesh {
	public Mesh target;

	public MeshWrapper() {}

	/// <summary>
	/// All members forward to target, so a null target throws on first use.
	/// </summary>
	public MeshWrapper(Mesh target) {
		this.target = target;
	}

	#region IMesh implementation

	public Vector3[] vertices {
		get { return target.vertices; }
		set { target.vertices = value; }
	}
	public int[] triangles {
		get { return target.triangles; }
		set { target.triangles = value; }
	}
	public Color[] colors {
		get { return target.colors; }
		set { target.colors = value; }
	}

	public Object reference {
		get { return target; }
	}
	
	public void Clear() {
		target.Clear();
	}

	#endregion
}

/// <summary>
/// Makes a mesh from a mesh template and clones it to avoid
/// shared meshes between game objects
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class MeshTemplate : MonoBehaviour, IMesh {
	public Vector3[] _vertices;
	public int[] _triangles;
	public Color[] _colors;

	public bool destroyOnDisable = true;

	private Mesh ownedMesh;

	public Vector3[] vertices {
		get { return _vertices; }
		set { _vertices = value; }
	}
	public int[] triangles {
		get { return _triangles; }
		set { _triangles = value; }
	}
	public Color[] colors {
		get { return _colors; }
		set { _colors = value; }
	}

	public Object reference {
		// Returns this component, not the filter's mesh.
		get { return this; }
	}

	public void Clear() {
		// Empty arrays, not null, so LoadMesh still assigns and the mesh ends up empty.
		_vertices = new Vector3[0];
		_triangles = new int[0];
		_colors = new Color[0];
	}
	
	// Enable/disable do mesh cloning in editor
	protected void OnEnable() {
		LoadMesh();
	}
	protected void OnDisable() {
		// Saved before the mesh is destroyed so edits made on the filter's mesh survive a disable.
		SaveMesh();

		if (destroyOnDisable) {
			MeshFilter mF = GetComponent<MeshFilter>();
			if (mF.sharedMesh != null) {
				// DestroyImmediate because this also runs in edit mode, where Destroy is not
				// allowed.
				DestroyImmediate(mF.sharedMesh);
			}
		}
	}

	/// <summary>
	/// Loads the mesh data into the local instance mesh 
	/// of the mesh filter. Available for editing.
	/// </summary>
	public void LoadMesh() {
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		// A mesh made by this component is reused; otherwise a new one is made so meshes used elsewhere stay untouched.
		Mesh mesh = meshFilter.sharedMesh;
		if (mesh == null || mesh != ownedMesh) {
			mesh = new Mesh();
			ownedMesh = mesh;
			// DontSave keeps the generated mesh out of the saved scene; the serialized arrays are
			// the persisted copy.
			mesh.hideFlags = HideFlags.DontSave;
		}
		// Clearing first stops new triangles from referring to vertices of the old, larger vertex
		// set.
		mesh.Clear();

		// Only assign when there is data
		if (_vertices != null) {
			mesh.vertices = _vertices.CloneCopy();
			mesh.triangles = _triangles.CloneCopy();
			mesh.colors = _colors.CloneCopy();
		}

		meshFilter.sharedMesh = mesh;
	}

	/// <summary>
	/// Copies the mesh data from another mesh
	/// </summary>
	public void CopyMesh(IMesh mesh) {
		_vertices = mesh.vertices.CloneCopy();
		_triangles = mesh.triangles.CloneCopy();
		_colors = mesh.colors.CloneCopy();
	}

	/// <summary>
	/// Saves the mesh filter's mesh back into the local mesh data
	/// </summary>
	public void SaveMesh() {
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter.sharedMesh == null) return;

		Mesh mesh = meshFilter.sharedMesh;

		_vertices = mesh.vertices.CloneCopy();
		_triangles = mesh.triangles.CloneCopy();
		_colors = mesh.colors.CloneCopy();
	}
}
