using UnityEngine;
using System.Collections;
using Bellafen.Tweener;

/// <summary>
/// Simple script to fade the camera from and to black.
/// </summary>
public class CameraFader : MonoBehaviour {
	/// <summary>
	/// The default fade time.
	/// </summary>
	public float defaultFadeTime = 1;

	/// <summary>
	/// The fade color.
	/// </summary>
	public Color fadeColor = Color.black;
	
	/// <summary>
	/// Whether to fade in (from alpha 1 to 0)
	/// when this game object is enabled.
	/// </summary>
	public bool fadeInOnEnable = true;

	/// <summary>
	/// The depth of the GUI texture added to the cameras.
	/// </summary>
	public int guiDepth = -1;
	
	// The current alpha value
	private float alpha;
	// The style to apply to the faded full-screen GUI texture
	private GUIStyle faderStyle;
	
	/// <summary>
	/// Set the alpha value manually.
	/// </summary>
	/// <param name="value">Value.</param>
	public void SetAlpha(float value) {
		alpha = value;
	}

	/// <summary>
	/// Fades to an alpha value of 0, with
	/// the default duration, changing smoothly 
	/// over time.
	/// </summary>
	public void FadeIn() {
		FadeIn(defaultFadeTime);
	}
	/// <summary>
	/// Fades to an alpha value of 0, over a
	/// specific duration.
	/// </summary>
	/// <param name="duration">Duration.</param>
	public void FadeIn(float duration) {
		// Zero duration sets alpha at once; the running fade is stopped first, so it cannot
		// overwrite the value.
		if (duration == 0) {
			Animate.Stop(this, "alpha");
			alpha = 0;
		} else {
			// The tween finds the private field by the name "alpha", so renaming that field stops
			// all fades.
			Animate.To(this, duration, "alpha", 0f)
				.Ease(Easing.Linear)
				.Timing(TweenTiming.AfterFixedUpdate);
		}
	}

	/// <summary>
	/// Fades to an alpha value of 1, with
	/// the default duration, changing smoothly 
	/// over time.
	/// </summary>
	public void FadeOut() {
		FadeOut(defaultFadeTime);
	}
	/// <summary>
	/// Fades to an alpha value of 1, over a
	/// specific duration.
	/// </summary>
	/// <param name="duration">Duration.</param>
	public void FadeOut(float duration) {
		if (duration == 0) {
			Animate.Stop(this, "alpha");
			alpha = 1;
		} else {
			Animate.To(this, duration, "alpha", 1f)
				.Ease(Easing.Linear)
				.Timing(TweenTiming.AfterFixedUpdate);
		}
	}

	#region Unity methods

	private void OnEnable() {
		if (fadeInOnEnable) {
			StartCoroutine(FadeInOnEnable());
		}
	}

	// Coroutine to wait 3 frames before fading to 
	// avoid a single black frame when behind
	private IEnumerator FadeInOnEnable() {
		// Opaque first, so the scene stays covered during the three frames of waiting.
		SetAlpha(1);
		for (int i = 0; i < 3; i++) yield return null;
		FadeIn();
	}

	private void OnGUI() {
		// Nothing is drawn at zero or below, so a finished fade in costs no GUI work.
		if (alpha <= 0) return;

		if (faderStyle == null) {
			faderStyle = new GUIStyle();
			// A white texture tinted by backgroundColor gives a box in fadeColor at the current
			// alpha.
			faderStyle.normal.background = Texture2D.whiteTexture;
		}

		Color guiColor = fadeColor;
		guiColor.a = alpha;
		GUI.backgroundColor = guiColor;
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), GUIContent.none, faderStyle);
	}

	#endregion
}
