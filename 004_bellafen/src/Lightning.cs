/*
 * Animates a bolt between this object and a target. Each cycle waits loopDelay seconds and then
 * until a target exists, rebuilds a jittered line to it, and scrolls the material's texture offset
 * across the line at speed units per second. Without loop it runs a single cycle and then destroys
 * its own object.
 */
using UnityEngine;
using System;
using System.Collections;

public class Lightning : MonoBehaviour {
	public bool loop;
	public Transform target;
	LineRenderer lineRenderer;
	public float speed = 6f;
	public int pointCount = 15;
	public float loopDelay = 1f;
	
	public AnimationCurve randomnessCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f, 1f, 1f),
	                                                           new Keyframe(1f, 0f));
	
	public float randomnessFactor = 1f;
	
	void Awake() {
		lineRenderer = GetComponent<LineRenderer>();
		
		StartCoroutine(LightningLoop());
	}
	
	IEnumerator LightningLoop() {
		do {
			yield return new WaitForSeconds(loopDelay);
			while (!target) {
				yield return null;
			}
			
			UpdateLineRenderer();
			
			// Travel time is distance over speed, e.g. 12 units at speed 6 takes 2 seconds.
			float time = (target.position - transform.position).magnitude / speed;
			float lerp = 0f;
			
			while (lerp < 1f) {
				lerp += Time.deltaTime / time;
				// The offset moves from 1 at lerp 0 to minus the texture scale at lerp 1, e.g.
				// from 1 to -1 with a scale of 1; lerp may pass 1 on the last frame.
				float xVal = 1 - lerp * (renderer.material.mainTextureScale.x + 1);
				renderer.material.mainTextureOffset = new Vector2(xVal, 0f);
				yield return null;
			}
		} while (loop);
		
		Destroy(this.gameObject);
	}
	
	void UpdateLineRenderer() {
		float prob = 0f; // 0-1
		
		lineRenderer.SetVertexCount(pointCount);
		
		for (int i = 0; i < pointCount; i++) {
			if (i > 0) {
				// prob runs from 0 to 1 across the points; with 15 points, point i lies i/14 of
				// the way along.
				prob = (float)i / (float)(pointCount - 1);
			}
			
			Vector3 point = Vector3.Lerp(transform.position, target.position, prob);
			// The default curve is 0 at both ends and 1 midway, so the ends stay on source and
			// target while the middle jitters most.
			point += UnityEngine.Random.insideUnitSphere * randomnessCurve.Evaluate(prob) * randomnessFactor;
			
			lineRenderer.SetPosition(i, point);
		}
	}
}
