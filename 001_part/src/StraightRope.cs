/*
 * Keeps a two-point LineRenderer stretched from this object to target, updating in the editor too;
 * a LineRenderer is added if none exists.
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class StraightRope : MonoBehaviour {
	
	public GameObject target;

	LineRenderer line;
	public void Start ()
	{
		line = (LineRenderer)GetComponent(typeof(LineRenderer));
		
		if (!line) line = (LineRenderer)gameObject.AddComponent(typeof(LineRenderer));
		
		line.SetVertexCount(2);
	}
	public void Update ()
	{
		if (!target) return;
		
		line.SetPosition(0, transform.position);
		line.SetPosition(1, target.transform.position);
	}
}
