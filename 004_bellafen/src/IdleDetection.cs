/*
 * Sends the game back to the title level after idleTime seconds without input, or at once when
 * idleKey is pressed. It turns itself off in scenes with a CutsceneManager and on the title level
 * itself.
 */
using UnityEngine;

public class IdleDetection : MonoBehaviour
{

	protected float lastInputTime;
	public float idleTime = 30f;
	public KeyCode idleKey = KeyCode.P;

	protected int titleLevel = -1;

	protected void OnEnable ()
	{
		var cutscenes = GameObject.FindObjectOfType (typeof(CutsceneManager)) as CutsceneManager;
		if (cutscenes != null) {
			enabled = false;
			return;
		}

		// Takes the first build level whose name contains "title" in any case. If none matches, it
		// logs an error and uses level 0.
		for (int i = 0; i < Application.levelCount; i++) {
			var name = LevelManager.SharedInstance.LevelName (i);
			if (name != null && name.IndexOf ("title", System.StringComparison.OrdinalIgnoreCase) >= 0) {
				titleLevel = i;
				break;
			}
		}
		if (titleLevel < 0) {
			Debug.LogError ("Idle Detection: Could not find title level in build.");
			titleLevel = 0;
		}

		if (Application.loadedLevel == titleLevel) {
			enabled = false;
		}

		// Unscaled time keeps counting while LevelManager sets timeScale to 0 during loads.
		lastInputTime = Time.unscaledTime;
	}

	void Update ()
	{
		var anyKey = InputManager.AnyKey ();
		if (anyKey || Input.anyKey) {
			lastInputTime = Time.unscaledTime;
		}

		if (Input.GetKeyDown (idleKey)) {
			TriggerIdle ();
		} else if (lastInputTime + idleTime < Time.unscaledTime && !Application.isLoadingLevel) {
			TriggerIdle ();
		}
	}

	protected void TriggerIdle ()
	{
		LevelManager.SharedInstance.LoadLevel (this.titleLevel, null);
		// Turning the component off keeps the load from being requested again on every frame.
		enabled = false;
	}
}
