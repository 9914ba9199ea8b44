/*
 * Endlessly blends this renderer's material from its original to secondMaterial and back. Each
 * half eases in and out and follows its own delay. With syncTime on, every cycle starts on a
 * multiple of the total cycle length in game time, so objects with the same timings move in step.
 */
using UnityEngine;
using System.Collections;

public class MaterialLerp : MonoBehaviour {
	
	protected Material firstMaterial;
	
	public float firstDelay;
	public float toSecondDuration = 1;
	public float secondDelay;
	public float toFirstDuration = 1;
	public Material secondMaterial;
	
	public bool syncTime = false; // sync with game time to create wave effect
	
	protected void Awake() {
		// sharedMaterial is read as the first material. Later writes go through renderer.material,
		// which gives this renderer its own copy.
		firstMaterial = renderer.sharedMaterial;
	}
	
	protected void OnEnable() {
		StartCoroutine(LerpCoroutine());
	}
	
	protected IEnumerator LerpCoroutine() {
		// The cycle length is the sum of both delays and both blend durations.
		float totalTime = firstDelay + toSecondDuration + secondDelay + toFirstDuration;
		while(enabled && gameObject.activeInHierarchy) {
			if(syncTime) {
				// This waits until the next multiple of totalTime. For example, with totalTime 4
				// at time 10 it waits 2 seconds and starts at 12.
				yield return new WaitForSeconds(totalTime - Time.time % totalTime);
			}
			
			yield return new WaitForSeconds(firstDelay);
			float startTime = Time.time;
			
			float position;
			do {
				position = Mathf.Clamp01((Time.time - startTime) / toSecondDuration);
				// (1-cos(pi*p))/2 goes from 0 to 1, so the blend eases into the second material
				// at p=1.
				renderer.material.Lerp(firstMaterial, secondMaterial, (1 - Mathf.Cos(position * Mathf.PI)) * 0.5f);
				yield return null;
			} while(position < 1);
			
			yield return new WaitForSeconds(secondDelay);
			startTime = Time.time;
			
			do {
				position = Mathf.Clamp01((Time.time - startTime) / toFirstDuration);
				renderer.material.Lerp(secondMaterial, firstMaterial, (1 - Mathf.Cos(position * Mathf.PI)) * 0.5f);
				yield return null;
			} while(position < 1);
		}
	}
}
