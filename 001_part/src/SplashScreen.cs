using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class SplashScreen : MonoBehaviour
{
	public int loadLevel = 1;
	public float fadeTime = 3;

	public virtual void Update()
	{
		// The first key press starts Continue; the splash then stops listening, so the level loads once.
		if (InputManager.AnyKeyDown() || Input.anyKeyDown) {
			StartCoroutine(Continue());
			enabled = false;
		}
	}

	public virtual IEnumerator Continue()
	{
		Camera.main.GetComponent<CameraFader>().FadeOut(fadeTime);
			
		float startTime = Time.realtimeSinceStartup;
		// Uses real time so the wait still ends while the game's time scale is zero.
		while (startTime + fadeTime > Time.realtimeSinceStartup) { // We cannot use Time.time since timeScale has to be zero.
			yield return null;
		}

		Application.LoadLevel(loadLevel);
	}
}
