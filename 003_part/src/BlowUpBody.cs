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
		// Pulses the suit's x scale between about 0.09 and 0.12, stepping 0.001 per frame, so the
		// speed depends on frame rate.
		if ((bool)anzug)
		{
			if (!(anzug.transform.localScale.x <= 0.12f))
			{
				shrinking = true;
			}
			if (!(anzug.transform.localScale.x >= 0.09f))
			{
				shrinking = false;
			}
			float h;
			Vector3 p;
			float r;
			Vector3 x;
			float y;
			Vector3 z;
			float hw;
			Vector3 @if;
			float @is;
			Vector3 me;
			if (shrinking)
			{
				h = anzug.transform.localScale.x - 0.001f;
				p = anzug.transform.localScale;
				p.x = hw = h;
				anzug.transform.localScale = @if = p;
			}
			else
			{
				r = anzug.transform.localScale.x + 0.001f;
				x = anzug.transform.localScale;
				x.x = @is = r;
				anzug.transform.localScale = me = x;
			}
			// The z scale follows this object's own x scale on every frame.
			y = transform.localScale.x;
			z = anzug.transform.localScale;
			float @or;
			z.z = @or = y;
			Vector3 pi;
			anzug.transform.localScale = pi = z;
		}
	}

	
	public virtual void OnCollisionEnter(Collision collision)
	{
		if ((bool)anzug)
		{
			// A collision drops the width to 0.08, below the lower bound, so growth restarts from
			// there.
			float h = 0.08f;
			Vector3 p = anzug.transform.localScale;
			float r;
			p.x = r = h;
			Vector3 x;
			anzug.transform.localScale = x = p;
		}
	}
}
