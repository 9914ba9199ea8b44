/*
 * While enabled, listens for GAME_WON. On the first event it stores which side of the player the
 * sender is on in GameWon.direction, then waits loadDelay seconds and loads the next level with
 * this fading.
 */
using System;
using UnityEngine;
using System.Collections;

public class GameWonLevelLoad : StateMachine
{

	public float loadDelay = 0;

	public LevelManager.LevelFading fading;

	protected bool isLoading = false;

	protected void OnEnable ()
	{
		UpdateConsumers (true);
	}

	protected void OnDisable ()
	{
		UpdateConsumers (false);
	}

	protected void UpdateConsumers (bool register)
	{
		GlobalEvents.Bus.Consume<EventArgs> ("GAME_WON", OnGameWon, register);
	}

	protected void OnGameWon (object sender, EventArgs args)
	{
		// isLoading is never reset, so this instance ignores every later win.
		if (this.isLoading) {
			return;
		}
		var wight = (WightCore)sender;
		// The sender must be a WightCore or the cast throws. Mathf.Sign returns 1 for an equal x.
		GameWon.direction = Mathf.Sign (wight.transform.position.x - Reference.Player.transform.position.x);

		this.isLoading = true;
		StartCoroutine (this.LoadCorutine ());
	}

	protected IEnumerator LoadCorutine ()
	{
		yield return Wait.ForSeconds (loadDelay);

		// Load next level
		LevelManager.SharedInstance.LoadNextLevel (this.fading);
	}
}
