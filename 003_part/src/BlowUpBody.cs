/*
 * Makes anzug breathe by moving its x scale back and forth between about 0.09 and 0.12, 0.001 per
 * frame. Its z scale follows this object's x scale. A collision squashes anzug's x to 0.08.
 */
using System;
using UnityEngine;

[Serializable]
public class BlowUpBody : MonoBehaviour
{
	public GameObject anzug;
	public bool shrinking;

	public BlowUpBody()
	{
		shrinking = true;
	}

	
	public virtual void Update()
	{
		if ((bool)anzug)
		{
			// Above 0.12 it starts shrinking, below 0.09 it starts growing; after a collision sets
			// 0.08, growth resumes the next frame.
			if (!(anzug.transform.localScale.x <= 0.12f))
			{
				shrinking = true;
			}
			if (!(anzug.transform.localScale.x >= 0.09f))
			{
				shrinking = false;
			}
			Vector3 scale;
			if (shrinking)
			{
				scale = anzug.transform.localScale;
				scale.x = scale.x - 0.001f;
				anzug.transform.localScale = scale;
			}
			else
			{
				scale = anzug.transform.localScale;
				scale.x = scale.x + 0.001f;
				anzug.transform.localScale = scale;
			}
			scale = anzug.transform.localScale;
			// Copies this object's x scale, not anzug's, into anzug's z.
			scale.z = transform.localScale.x;
			anzug.transform.localScale = scale;
		}
	}

	
	public virtual void OnCollisionEnter(Collision collision)
	{
		if ((bool)anzug)
		{
			Vector3 scale = anzug.transform.localScale;
			scale.x = 0.08f;
			anzug.transform.localScale = scale;
		}
	}
}
