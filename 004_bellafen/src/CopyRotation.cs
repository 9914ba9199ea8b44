/*
 * Each frame, sets this transform's local rotation to its starting rotation plus the source's
 * local Euler angles, scaled per axis. The source is the parent when copyFrom is left empty.
 */
using UnityEngine;

public class CopyRotation : MonoBehaviour {
	
	public Transform copyFrom;
	
	protected Vector3 baseRotation;
	public float xFactor = 1f;
	public float yFactor = 1f;
	public float zFactor = 1f;
	
	protected void Start () {
		// The base rotation is read once at Start, so later edits to this transform's rotation are
		// overwritten every frame.
		baseRotation = transform.localEulerAngles;
		
		if(copyFrom == null) {
			copyFrom = transform.parent;
		}
	}
	
	protected void Update () {
		if(copyFrom == null) {
			return;
		}
		
		Vector3 rotation = baseRotation;
		Vector3 targetRotation = copyFrom.localEulerAngles;
		// For example, a zFactor of 0.5 and a source z of 40 degrees add 20 degrees to the base z.
		rotation.x += targetRotation.x * xFactor;
		rotation.y += targetRotation.y * yFactor;
		rotation.z += targetRotation.z * zFactor;
		transform.localEulerAngles = rotation;
	}
}
