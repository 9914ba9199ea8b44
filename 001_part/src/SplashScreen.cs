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
		// Each key press starts another Continue coroutine; nothing here stops repeats during the
		// fade.
		if (InputManager.AnyKeyDown() || Input.anyKeyDown) {
			StartCoroutine(Continue());
		}
	}

	public virtual IEnumerator Continue()
	{
		CameraFade.FadeOutMain(fadeTime);
			
		float startTime = Time.realtimeSinceStartup;
		// Uses real time so the wait still ends while the game's time scale is zero.
		while (startTime + fadeTime > Time.realtimeSinceStartup) { // We cannot use Time.time since timeScale has to be zero.
			yield return null;
		}

		Application.LoadLevel(loadLevel);
	}
}
