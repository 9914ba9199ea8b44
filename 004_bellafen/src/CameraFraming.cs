using UnityEngine;

/// <summary>
/// Automatically frames all active camera in a way that
/// they always keep the same visible area.
/// </summary>
[ExecuteInEditMode]
public class CameraFraming : MonoBehaviour {

	/// <summary>
	/// Width in world units to always keep visible, across
	/// all screens sizes.
	/// </summary>
	public float visibleWidth = 50;

	/// <summary>
	/// The aspect ratio range.
	/// </summary>
	public Range aspectRatio = new Range(0, float.PositiveInfinity);

	/// <summary>
	/// Callback that is called every time the camera reframing happens.
	/// </summary>
	public System.Action<CameraFraming> OnFramingChange;

	/// <summary>
	/// Gets the visible aspect ratio.
	/// </summary>
	/// <value>The aspect ratio.</value>
	public float AspectRatio {
		get {
			// The screen ratio, clamped to aspectRatio; e.g. 1920x1080 gives 1.78 when that lies
			// inside the range.
			return aspectRatio.Clamp((float)Screen.width / Screen.height);
		}
	}
	/// <summary>
	/// Gets the half of the visible width.
	/// </summary>
	/// <value>The half visible width.</value>
	public float HalfVisibleWidth {
		get {
			return visibleWidth / 2;
		}
	}
	/// <summary>
	/// Gets the half of the visible height.
	/// </summary>
	/// <value>The half visible height.</value>
	public float HalfVisibleHeight {
		get {
			// E.g. visibleWidth 50 at aspect 1.6 gives 25 / 1.6 = 15.625.
			return HalfVisibleWidth / AspectRatio;
		}
	}
	/// <summary>
	/// Gets the half visible width and height as a single vector2 where
	/// .x is HalfVisibleWidth and .y is HalfVisibleHeight.
	/// </summary>
	/// <value>The visible extents.</value>
	public Vector2 VisibleExtents {
		get {
			return new Vector2(HalfVisibleWidth, HalfVisibleHeight);
		}
	}

	/// <summary>
	/// Gets the distance from the camera to the visible plane.
	/// </summary>
	/// <value>The distance.</value>
	public float Distance {
		get {
			// Distance at which half the horizontal view equals visibleWidth / 2. E.g. fov 60 and
			// aspect 1.78: 25 / (1.78 * tan 30°) ≈ 24.4. Uses the first camera's fov, so it needs
			// at least one camera.
			return 0.5f * visibleWidth / (AspectRatio * Mathf.Tan(0.5f * Cameras[0].fieldOfView * Mathf.Deg2Rad));
		}
	}

	protected int lastScreenWidth, lastScreenHeight;
	private Camera[] _cameras;

	/// <summary>
	/// Force a reframing of the camera.
	/// </summary>
	public void Reframe() {
		Rect screenRect;
		
		// Calculate current screen's aspect ratio
		float screenAspect = (float)Screen.width / Screen.height;
		// Get camera's field of view
		float fieldOfView = Cameras[0].fieldOfView;
		// Get the clamped aspect ratio
		float aspectRatio = this.aspectRatio.Clamp(screenAspect);
		// Calculate the required distance to keep the sides visible
		float distance = 0.5f * visibleWidth / (aspectRatio * Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad));

		// Apply the calculated distance to the camera
		Vector3 newPosition = transform.position.SetAxis(VectorAxis.Z, -distance);
		// Written only on change, so an unchanged frame leaves the transform alone.
		if (newPosition != transform.position) {
			transform.position = newPosition;
		}

		// Check if the screen aspect and our aspect ratio differ
		if (screenAspect < aspectRatio) {
			// Screen is more 'square', reduce height by ratio between aspects
			float height = screenAspect / aspectRatio;
			screenRect = new Rect(0, (1 - height) / 2, 1, height);
		} else if (screenAspect > aspectRatio) {
			// Screen is more wide than ours, reduce width by ration between aspects
			float width = aspectRatio / screenAspect;
			screenRect = new Rect((1 - width) / 2, 0, width, 1);
		} else {
			// There are only minute differences in screen aspect, fill entire screen
			screenRect = new Rect(0, 0, 1, 1);
		}

		// Assign screen rect to the camera
		foreach (Camera camera in Cameras) {

			// Disabled cameras, cameras that cull everything and cameras that render to a texture
			// keep their own rect.
			if (!FrameCamera(camera)) continue;

			if (camera.rect != screenRect) {
				camera.rect = screenRect;
			}
		}

		// Stored after framing, so Update reframes only on the next size change.
		lastScreenWidth = Screen.width;
		lastScreenHeight = Screen.height;

		if (OnFramingChange != null) {
			OnFramingChange(this);
		}
	}

	/// <summary>
	/// Resets all framing
	/// </summary>
	public void Unframe() {
		foreach (Camera camera in Cameras) {
			
			if (!FrameCamera(camera)) continue;
			
			// Restores the full rect only; the z position set by Reframe stays.
			camera.rect = new Rect(0, 0, 1, 1);
		}

		if (OnFramingChange != null) {
			OnFramingChange(this);
		}
	}

	/// <summary>
	/// Gets all cameras of this object and its children
	/// </summary>
	/// <value>The cameras.</value>
	protected Camera[] Cameras {
		get {
			// An empty cache is fetched again, so cameras added later are found; a filled cache is
			// never refreshed.
			if (_cameras == null || _cameras.Length == 0) {
				_cameras = GetComponentsInChildren<Camera>();
			}
			return _cameras;
		}
	}

	/// <summary>
	/// Whether to handle a camera that is influenced by this instance
	/// </summary>
	/// <returns><c>true</c>, if the camera should be framed, <c>false</c> otherwise.</returns>
	/// <param name="cam">Camera to evaluate</param>
	protected bool FrameCamera(Camera cam) {
		return cam != null && cam.enabled && cam.cullingMask != 0 && cam.targetTexture == null;
	}
		
	#region Unity methods

	protected void OnEnable () {
		Reframe();
	}

	protected void OnDisable () {
		Unframe();
	}

	protected void Update () {
		// If game window was resized, rerun framing
		if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height) {
			Reframe();
		}
	}

	#endregion
}
