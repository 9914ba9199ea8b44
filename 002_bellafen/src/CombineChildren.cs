using System;
using System.Collections;
using UnityEngine;


/**
Combine meshes by material. This is useful to reduce draw calls.
It's basically a cut down version of what Unity offers in Mesh->Combine Children.

Many thanks to their Mesh combine utility class - reused it in here.

How To Use:
Just attach the script to any gameobject with children containing meshes and presto, it combines the meshes on Start.
Notes:
- Triangle strips currently don't seem to work, or at least I didn't get it to work.
- This script destroys the attached renderer on children of this script in order to work
*/
[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {
	public bool generateTriangleStrips = true;

	/// <summary>
	/// Runs once. Each child renderer that is enabled and has a mesh is disabled, and its mesh is
	/// merged into one mesh per shared material. GetComponentsInChildren includes this object, so
	/// its own renderer is folded in too.
	/// </summary>
	void Start () {		
		Component[] filters  = GetComponentsInChildren(typeof(MeshFilter));
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Hashtable materialToMesh = new Hashtable();
		
		for (int i=0;i<filters.Length;i++)
		{
			MeshFilter filter = (MeshFilter)filters[i];
			Renderer curRenderer = filters[i].renderer;
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
			instance.mesh = filter.sharedMesh;				
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
				// Child-to-world followed by world-to-this-object puts the vertices in this
				// object's local space. That matches the identity local transform the combined
				// objects get.
				instance.transform = myTransform * filter.transform.localToWorldMatrix;
				
				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++) {
					// Materials beyond the submesh count reuse the last submesh: 3 materials on 2
					// submeshes read submeshes 0, 1, 1.
					instance.subMeshIndex = Math.Min(m, instance.mesh.subMeshCount - 1);
				
					ArrayList objects = (ArrayList)materialToMesh[materials[m]];
					if (objects != null) {
						objects.Add(instance);
					}
					else {
						objects = new ArrayList ();
						objects.Add(instance);
						materialToMesh.Add(materials[m], objects);
					}
				}
			
				curRenderer.enabled = false;
			}			
		}
		
		foreach (DictionaryEntry de in materialToMesh) {
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
		
			// With a single material the mesh goes on this object, reusing its filter and
			// renderer. Otherwise one child object is made per material.
			if (materialToMesh.Count == 1) {
				if (GetComponent(typeof(MeshFilter)) == null)
					gameObject.AddComponent(typeof(MeshFilter));
				if (!GetComponent("MeshRenderer"))
					gameObject.AddComponent("MeshRenderer");

				MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				renderer.material = (Material)de.Key;
				renderer.enabled = true;
			}
			else {
				GameObject go = new GameObject("Combined mesh");
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;			
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent("MeshRenderer");
				go.renderer.material = (Material)de.Key;
				MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			}
		}
	}
}
