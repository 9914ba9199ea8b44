/*
 * Assigns render queues to transparent objects once per scene so they draw in z order. It walks
 * every root hierarchy and collects groups of renderable objects, each with a z key, then sorts
 * the groups by z. Groups at or below zero get rising queues above 3000, and groups above zero get
 * falling queues below it. Renderers receive cloned materials that carry the new queue.
 */
using System;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class RenderQueueSorter
{
	[NonSerialized]
	protected const int RENDER_QUEUE_ZERO = 3000;
	[NonSerialized]
	protected const float ZERO_TOLERANCE = 7.5f;
	[NonSerialized]
	protected const float Z_GROUPING_RANGE = 0.1f;
	[NonSerialized]
	private static bool initialized;
	[NonSerialized]
	private static Hash materials;
	
	public static void initialize()
	{
		// The first RenderQueueSorted to wake sorts the scene once.
		if (!initialized) {
			initialized = true;
			SortAllTransparentObjects();
		}
	}
	
	public static void SortAllTransparentObjects()
	{
		Transform[] transforms = UnityEngine.Object.FindObjectsOfType(typeof(Transform)) as Transform[];
		List roots = new List();
		foreach (Transform trans in transforms) {
			if (!trans.parent) {
				roots.Add(trans);
			}
		}
		
		List toSort = new List();
		List zPositions = new List();
		foreach (object root in roots) {
			RecurseObject(((Transform)root).gameObject, toSort, zPositions, false, true, false);
		}
		
		materials = new Hash();
		
		List[] sortLists = (List[])Builtins.array(typeof(List), toSort);
		float[] floatZ = (float[])Builtins.array(typeof(float), zPositions);
		// Sorts the groups in place by ascending z, keeping each list paired with its key.
		Array.Sort(floatZ, sortLists);
		
		// First group with z above zero, or the count if there is none; earlier groups go to the
		// front pass.
		uint start = (uint)sortLists.Length;
		for (int i = 0; i < sortLists.Length; i++) {
			if (floatZ[i] > 0) {
				start = (uint)i;
				break;
			}
		}

		
		int next = RENDER_QUEUE_ZERO + 1;
		float mark = -ZERO_TOLERANCE - 0.1f;
		int count = 0;
		for (int i = (int)(start - 1); i > -1; i--) {
			if (sortLists[i].Count == 0) {
				continue;
			}
			// A new index is taken when z passes mark. Trace: −8 moves mark to −8 and uses 3002,
			// and −8.05 moves it to −8.1 and uses 3003; a later −8.08 shares 3003. Groups above
			// −7.6 keep 3001.
			if (floatZ[i] < mark) {
				mark -= Z_GROUPING_RANGE;
				if (floatZ[i] < mark) mark = floatZ[i];
				next++;
			}
			foreach (object subList in sortLists[i]) {
				count++;
				SortObject((GameObject)subList, (uint)next);
			}
		}
		if (next > RENDER_QUEUE_ZERO + 1) Debug.Log("RenderQueueSorter: Sorted " + count + " objects to front (using " + (next-RENDER_QUEUE_ZERO-1) + " indexes).");
		
		next = RENDER_QUEUE_ZERO - 1;
		mark = ZERO_TOLERANCE + 0.1f;
		count = 0;
		// Mirror of the front pass for positive z, counting down from 2999 with mark starting at
		// 7.6.
		for (int i = (int)start; i < sortLists.Length; i++) {
			if (sortLists[i].Count == 0) {
				continue;
			}
			if (floatZ[i] > mark) {
				mark += Z_GROUPING_RANGE;
				if (floatZ[i] > mark) mark = floatZ[i];
				next--;
			}
			foreach (object subList in sortLists[i]) {
				count++;
				SortObject((GameObject)subList, (uint)next);
			}
		}
		if (next < RENDER_QUEUE_ZERO - 1) Debug.Log("RenderQueueSorter: Sorted " + count + " objects to back (using " + ((RENDER_QUEUE_ZERO - 1 )- next) + " indexes).");
	}
	
	private static void RecurseObject(GameObject go, List toSort, List zPositions, bool sameIndex, bool sortingEnabled, bool sortAny)
	{
		RenderQueueSorted sorter = (RenderQueueSorted)go.GetComponent(typeof(RenderQueueSorted)); 
		if (sorter) {
			// A RenderQueueSorted overrides both flags for its subtree and, when sorting is on,
			// opens a group keyed by its fake or real z for descendants to join.
			sortingEnabled = sorter.sortingEnabled;
			sortAny = sorter.sortAnyShader;
		}
		if (sorter) {
			if (sortingEnabled) {
				toSort.Add(new List());
				if (sorter.fakeZPosition) {
					zPositions.Add(sorter.fakeZPositionTo);
				}
				else {
					zPositions.Add(go.transform.position.z);
				}
				sameIndex = true;
			}
		}
		
		if (sortingEnabled) {
			if (sameIndex || Mathf.Abs(go.transform.position.z) > ZERO_TOLERANCE) {
				Component[] renderers = go.GetComponents(typeof(Renderer));
				bool candidate = false;
				foreach (Renderer renderer in renderers) {
					for (int i = 0; i < renderer.sharedMaterials.Length; i++) {
						if (!renderer.sharedMaterials[i] || !renderer.sharedMaterials[i].shader) {
							// A missing material or shader ends the call before recursion, so this
							// object and all its descendants are left unsorted.
							return;
						}
						// Without sortAny, only a material whose shader sits at queue 3000 makes
						// the object a candidate.
						if (!sortAny && renderer.sharedMaterials[i].shader.renderQueue != RENDER_QUEUE_ZERO) {
							continue;
						}
						else {
							candidate = true;
							break;
						}
					}
					if (candidate) {
						break;
					}
				}
				if (candidate) {
					if (sameIndex) {
						List lastList = (List)toSort[toSort.Count-1];
						lastList.Add(go);
					}
					else {
						toSort.Add(new List(new object[] { go }, true));
						zPositions.Add(go.transform.position.z);
					}
				}
			}
		}

		foreach (Transform child in go.transform) {
			RecurseObject(child.gameObject, toSort, zPositions, sameIndex, sortingEnabled, sortAny);
		}
	}
	
	public static void SortObject(GameObject obj, uint queueIndex)
	{
		Component[] renderers = obj.GetComponents(typeof(Renderer));
		foreach (Renderer renderer in renderers) {
			List newMaterials = new List();
			for (int i = 0; i < renderer.sharedMaterials.Length; i++) {
				Material material = renderer.sharedMaterials[i];
				Material newMaterial = null;
				// Reuses an existing clone for this material and index, so each pair is cloned
				// only once.
				if (materials[material] != null) {
					Hash qi = (Hash)materials[material];
					if (qi[queueIndex] != null) {
						newMaterial = (Material)qi[queueIndex];
					}
				}
				if (!newMaterial) {
					newMaterial = (Material)UnityEngine.Object.Instantiate(material);
					newMaterial.renderQueue = (int)queueIndex;
					newMaterial.name = material.name + " (for rqi " + queueIndex + ")";
					if (materials[material] != null) {
						Hash qi = (Hash)materials[material];
						qi[queueIndex] = newMaterial;
					}
					else {
						materials[material] = new Hash { { queueIndex, newMaterial } };
					}
				}
				newMaterials.Add(newMaterial);
			}
			renderer.sharedMaterials = (Material[])Builtins.array(typeof(Material), newMaterials);
		}
	}
}
