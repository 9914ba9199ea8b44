/*
 * Per-hierarchy settings for the render-queue sort; waking any instance runs the one-time scene
 * sort.
 */
using System;
using UnityEngine;


[Serializable]
public class RenderQueueSorted : MonoBehaviour
{
	public bool sortingEnabled = true;
	public bool fakeZPosition;
	public float fakeZPositionTo;
	public bool sortAnyShader;
	
	public virtual void Awake()
	{
		RenderQueueSorter.initialize();
	}
}
