/*
 * Watches for hitpoints running out and, when the sender is the player's GameObject, runs a
 * game-over sequence: it fires GAME_OVER, turns off the menu, freezes the follow camera and fades
 * the music out. It then waits at least waitDuration.min seconds, and after that until a key press
 * or waitDuration.max. Finally it reloads the level, faster if a key was pressed, and fades the
 * music back in.
 */
using UnityEngine;
using System.Collections;
using System;
using Bellafen.Tweener;

public class GameOver : MonoBehaviour {

	public Range waitDuration = new Range (1f, 10f);
	private float vignetteFadeTo = 6;
	private float keyPressFadeFactor = 0.5f;
	private float musicFadeOutTime = 14f;
	private float musicFadeInTime = 5f;

	void OnEnable ()
	{
		// An invalid range turns the component off before it subscribes, so it can never start a
		// game over.
		if (!waitDuration.IsValid) {
			enabled = false;
			return;
		}

		GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_DEPLETED", OnHitpointsDepleted, true);
	}

	void OnDisable ()
	{
		GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_DEPLETED", OnHitpointsDepleted, false);
	}
	
	void OnHitpointsDepleted (object sender, HitpointsEventArgs args)
	{
		GameObject gameObject = null;
		if (sender is Component) {
			gameObject = (sender as Component).gameObject;
		}

		if (gameObject == Reference.Player) {
			StartCoroutine (GameOverCoroutine ());
		}
	}

	IEnumerator GameOverCoroutine ()
	{
		GlobalEvents.Bus.Fire ("GAME_OVER", this, EventArgs.Empty);

		var manager = FantasticMenuManager.Instance;
		if (manager != null) {
			manager.MenuEnabled = false;
		}

		var followCamera = FollowCamera.Main;
		if (followCamera != null) {
			followCamera.SetCurrentValue ("currentLookaheadSpeed.x", 0f);
			followCamera.SetCurrentValue ("currentLookaheadSpeed.y", 0f);
			followCamera.enableFollow = false;
		}
		Reference.CameraTarget = null;

		var musicChannel = SoundChannel.FindChannel("Music");
		if (musicChannel != null) {
			musicChannel.FadeTo(musicFadeOutTime, 0f);
		}

		// Both wait loops measure from startTime, so the max limit counts from the start of the
		// sequence. Key presses during the first loop are not recorded.
		var startTime = Time.time;
		var userHasPressedKey = false;
		while (Time.time - startTime < waitDuration.min) {
			yield return 0;
		}

		if (followCamera != null) {
			var vignette = followCamera.GetComponentInChildren<FeistPostEffect>();
			// With Range(1, 10) the vignette fades over 9 seconds, the longest the second loop can
			// run.
			if (vignette != null) {
				// Fade vignette gradually down
				Animate.To (vignette, waitDuration.max - waitDuration.min, "vignetteIntensity", vignetteFadeTo);
			}
		}

		while (!userHasPressedKey && Time.time - startTime < waitDuration.max) {
			userHasPressedKey |= InputManager.AnyKeyDown();
			yield return 0;
		}

		if (userHasPressedKey && musicChannel != null) {
			musicChannel.StopFade();
		}

		var fading = LevelManager.defaultFading;
		// Multiply returns a copy, so defaultFading stays unchanged. With the defaults (in 1, out
		// 2, min 2), a key press gives in 0.5, out 1 and no minimum load time.
		if (keyPressFadeFactor != 1f && userHasPressedKey) {
			fading = fading.Multiply(keyPressFadeFactor);
			fading.minimumLoadTime = 0f;
		}
		
		// Reload level
		yield return LevelManager.SharedInstance.ReloadLevel(fading);

		// ReloadLevel returns null while a load is already running, and in that case the music
		// fades in without waiting.
		if (musicChannel != null) {
			musicChannel.FadeTo(musicFadeInTime, 1f);
		}
	}
}
