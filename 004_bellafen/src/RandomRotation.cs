/*
 * Applies random rotations once in Awake. For each axis with a nonzero increment, it turns by a
 * random whole multiple of that increment. randomRotation is then randomized, stored back into the
 * field and applied on top.
 */
using UnityEngine;

public class RandomRotation : MonoBehaviour {
	
	public Vector3 randomIncrements;
	public Vector3 randomRotation;
	
	protected void Awake() {
		if(randomIncrements != Vector3.zero) {
			if(randomIncrements.x != 0) {
				// The integer Random.Range excludes max. An increment of 90 gives max 4, so the
				// object turns by 0, 90, 180 or 270 degrees.
				int max = Mathf.FloorToInt(360 / randomIncrements.x);
				Quaternion inc = Quaternion.Euler(Vector3.right * randomIncrements.x * Random.Range(0, max));
				transform.localRotation *= inc;
			}
			if(randomIncrements.y != 0) {
				int max = Mathf.FloorToInt(360 / randomIncrements.y);
				Quaternion inc = Quaternion.Euler(Vector3.up * randomIncrements.y * Random.Range(0, max));
				// Each turn multiplies into localRotation, so the axes are applied in x, y, z
				// order to the current rotation.
				transform.localRotation *= inc;
			}
			if(randomIncrements.z != 0) {
				int max = Mathf.FloorToInt(360 / randomIncrements.z);
				Quaternion inc = Quaternion.Euler(Vector3.forward * randomIncrements.z * Random.Range(0, max));
				transform.localRotation *= inc;
			}
		}
		
		if(randomRotation != Vector3.zero) {
			randomRotation = randomRotation.Randomize();
			transform.localRotation *= Quaternion.Euler(randomRotation);
		}
	}
}
