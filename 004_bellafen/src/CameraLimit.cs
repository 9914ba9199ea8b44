/*
 * Locks the follow camera's height above this object while either horizontal edge of the camera's
 * view lies within this object's widened x span, and releases the lock once neither edge does.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class CameraLimit : MonoBehaviour {

	public float waterLimitOffset = 5;
	protected float extraWidth = 10;
	protected float waterLimitFadeDistance = 5;
	protected float fadeOutDuration = 3;

	protected Range waterRange;
	protected bool isLimited;

	protected void Start() {
		Bounds bounds = renderer.bounds;
		// The span is the renderer's x bounds widened by extraWidth on each side; for example,
		// bounds 0..20 give -10..30.
		waterRange = new Range(bounds.min.x - extraWidth, bounds.max.x + extraWidth);
	}

	protected void Update() {
		if (FollowCamera.Main == null) {
			enabled = false;
			return;
		}

		FollowCamera camera = FollowCamera.Main;

		float cameraX = camera.transform.position.x;
		float cameraRadius = camera.Frame.visibleWidth / 2;
		bool inRange = waterRange.IsInRange(cameraX - cameraRadius) || waterRange.IsInRange(cameraX + cameraRadius);

		// isLimited makes LockY and Unlock run only when the state changes, not every frame.
		if (!isLimited && inRange) {
			isLimited = true;
			FollowCamera.Main.LockY(this.GetIdentifier(), transform.position.y + waterLimitOffset, waterLimitFadeDistance);
		} else if (isLimited && !inRange) {
			isLimited = false;
			FollowCamera.Main.Unlock(this.GetIdentifier(), fadeOutDuration);
		}
	}
}
