using bellafen.Input;
using UnityEngine;
using Xunit;

/// The engine's quit at the end of a run, and what the game keeps from one run to the next.
public class QuitTests : HostFixture
{
	// a run of the start's levels, from the splash to the title, on the data folder kept between runs
	void RunToTitle ()
	{
		Host.Reset ();
		ResetInput ();
		Host.DataFolder = dataFolder;
		Levels.Register ();
		Host.LoadFirst (0);
		Host.Run (30);
		Key (KeyCode.Return, 200);
		Assert.Equal ("Title", Application.loadedLevelName);
	}

	[Fact]
	public void AKeyReboundInTheOptionsIsSavedByTheQuitAndKeptByTheNextRunPastTheTitle ()
	{
		RunToTitle ();
		// Options, Controls, Jump: rebound to the next key pressed
		foreach (var key in new[] { KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.Return, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.Return, KeyCode.Space })
			Key (key);
		Host.Quit ();
		Assert.Contains ("space", PlayerPrefs.GetString ("Main:2:Output:KeyboardJump"));

		RunToTitle ();
		Input.Press (KeyCode.Space);
		Host.Step ();
		Assert.True (Switch.Board.GetKey (InputManager.Jump));
		Assert.Contains ("space", PlayerPrefs.GetString ("Main:2:Output:KeyboardJump"));
	}

	// the title's Options, its Quality entry selected
	static void OpenQuality ()
	{
		Key (KeyCode.DownArrow);
		Key (KeyCode.Return);
		Key (KeyCode.DownArrow);
	}

	[Fact]
	public void TheQualityMenuOffersTheGamesThreeTiersAndTheNextRunKeepsTheChosenOne ()
	{
		RunToTitle ();
		OpenQuality ();
		Assert.Contains ("fantastic", GUI.LastFrameText);
		Key (KeyCode.LeftArrow);
		Key (KeyCode.LeftArrow);
		Assert.Contains ("simple", GUI.LastFrameText);
		// leaving the entry applies the choice
		Key (KeyCode.DownArrow);
		Host.Quit ();

		RunToTitle ();
		OpenQuality ();
		Assert.Contains ("simple", GUI.LastFrameText);
	}
}
