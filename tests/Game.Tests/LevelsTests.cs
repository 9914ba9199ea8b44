using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// The start's levels as it joins them: the title's menus, the play level's exit to the ending,
/// the player's pick-up, the services' gamepad names and sound channels, the index and the gnat and its explosion.
public class LevelsTests : HostFixture
{
	/// The start's title level with the start's data folder.
	void Title ()
	{
		Directory.CreateDirectory (dataFolder);
		foreach (var file in Directory.GetFiles (Path.Combine (AppContext.BaseDirectory, "data")))
			File.Copy (file, Path.Combine (dataFolder, Path.GetFileName (file)));
		Translations.CurrentLanguage = "en";
		Levels.Register ();
		Host.LoadFirst (1);
		Host.Run (200);
	}

	/// The start's play level, with the input board that the title leaves; returns the player.
	static GameObject Level1 ()
	{
		Levels.Register ();
		Host.LoadFirst (3);
		Host.Build (() => InputBoard ());
		return GameObject.Find ("Player");
	}

	/// Steps until the level is loaded; returns the texts drawn meanwhile.
	static string Until (string level)
	{
		var shown = "";
		for (var i = 0; i < 1500 && Application.loadedLevelName != level; i++) {
			Host.Step ();
			shown += string.Join ("\n", GUI.LastFrameText);
		}
		Assert.Equal (level, Application.loadedLevelName);
		return shown;
	}

	[Fact]
	public void ALoadFadesTheLevelsSoundsAndTheExitLeadsThroughTheCreditsToATitleWithTheLevels ()
	{
		Title ();
		Key (KeyCode.Return, 6);
		// the load fades the level's sounds, the menu's select sound among them, and brings them back
		var ingame = SoundChannel.FindChannel ("Ingame");
		Assert.InRange (ingame.AbsoluteVolume, 0.01f, 0.99f);
		Assert.InRange (UnityEngine.Object.FindObjectsOfType<AudioSource> ().Single (s => s.isPlaying).volume, 0.01f, 0.99f);
		Until ("Level1");
		Host.Run (200);
		Assert.Equal (1f, ingame.AbsoluteVolume, 2);
		Input.Press (KeyCode.LeftArrow);
		Until ("Credits");
		Input.Release (KeyCode.LeftArrow);
		Assert.Contains ("The End", Until ("Title"));
		Host.Run (300);
		// the ending starts the game anew: New Game, and the levels reached
		Assert.True (Drew ("New Game") && Drew ("Levels"));
		Key (KeyCode.DownArrow);
		Key (KeyCode.Return);
		Assert.True (Drew ("Intro") && Drew ("Level 1") && Drew ("Credits"));
		Key (KeyCode.DownArrow);
		Key (KeyCode.Return);
		Until ("Level1");
		Host.Run (300);
		LevelManager.SharedInstance.LoadLevel ("Title");
		Until ("Title");
		Host.Run (300);
		Assert.True (Drew ("Continue") && Drew ("Levels"));
	}

	static string JumpKey ()
	{
		return bellafen.Input.Switch.Board.GetOutputs ("Jump", "Keyboard").First ().GetInput (0).name;
	}

	[Fact]
	public void TheOptionsSetTheResolutionRebindAKeyAndResetTheKeys ()
	{
		Title ();
		Key (KeyCode.DownArrow);
		Key (KeyCode.Return);
		// full screen, then its resolution, shown once full screen is on
		Key (KeyCode.DownArrow);
		Key (KeyCode.DownArrow);
		Key (KeyCode.RightArrow);
		Key (KeyCode.DownArrow);
		Key (KeyCode.LeftArrow);
		Assert.True (Drew ("1920 x 1080"));
		Key (KeyCode.DownArrow);
		Assert.True (Screen.fullScreen && Screen.width == 1920);
		// the controls: Jump rebound to the next key pressed, then all keys reset
		Key (KeyCode.Return);
		Key (KeyCode.DownArrow);
		Key (KeyCode.Return);
		Assert.True (Drew ("..."));
		Key (KeyCode.W);
		Assert.Equal ("w", JumpKey ());
		Assert.True (Drew ("w"));
		Key (KeyCode.DownArrow);
		Key (KeyCode.DownArrow);
		Key (KeyCode.DownArrow);
		Key (KeyCode.Return);
		Assert.Equal ("up", JumpKey ());
		Screen.SetResolution (1280, 720, false);
	}

	[Fact]
	public void CPicksUpTheCratesAppleAndXDropsIt ()
	{
		var player = Level1 ();
		player.transform.position = new Vector3 (3.6f, 1, 0);
		Host.Run (5);
		// nothing held: X punches, and the crate breaks
		Key (KeyCode.X, 180);
		var apple = GameObject.Find ("Apple(Clone)");
		player.transform.position = apple.transform.position + new Vector3 (-1.5f, 0.8f, 0);
		Host.Run (5);
		Key (KeyCode.C, 90);
		Assert.Equal ("CenterPickupSlot", apple.transform.parent.name);
		Key (KeyCode.X);
		Assert.Null (apple.transform.parent);
	}

	[Fact]
	public void TheGamepadsNamesFillTheTextsFromAPresetWithNoDisplayNames ()
	{
		Host.Build (Levels.Services);
		InputManager.InputType = InputManager.Gamepad;
		Assert.Equal ("Jump: joystick button 0", InputManager.ReplaceInputNames ("Jump: {Jump}"));
		InputManager.InputType = null;
	}

	[Fact]
	public void ThePlayLevelIndexesEachBodyOnceAndItsGnatDivesAfterItsArmingSound ()
	{
		var player = Level1 ();
		var gnat = GameObject.Find ("Gnat").GetComponent<Gnat> ();
		var armed = false;
		for (var i = 0; i < 600 && gnat.myState != 2; i++) {
			Host.Step ();
			armed |= gnat.audio.isPlaying;
		}
		var from = gnat.transform.position;
		while (gnat.myState != 5)
			Host.Step ();
		Assert.True (armed);
		Assert.True ((gnat.transform.position - from).magnitude > 5);
		// each body indexed once: none left behind where the player was, nor after a destroyed one
		var index = StrangeIndex.SharedInstance;
		player.transform.position = new Vector3 (28, 1, 0);
		Host.Run (2);
		Assert.Empty (index.Find (-5, 5, "Player"));
		UnityEngine.Object.Destroy (GameObject.Find ("Creature"));
		Host.Run (2);
		Assert.Empty (index.FindAll ("NPC"));
	}

	[Fact]
	public void ThePlayLevelsGnatHurtLeavesItsExplosionWhereItWas ()
	{
		var player = Level1 ();
		var errors = Errors ();
		var gnat = GameObject.Find ("Gnat");
		Assert.Equal (HurtResponse.Destroyed, Hurt.Apply (player.GetComponent<MonoBehaviour> (), gnat, HurtType.GenericBlunt));
		var at = gnat.transform.position;
		for (var i = 0; i < 60 && gnat != null; i++) {
			at = gnat.transform.position;
			Host.Step ();
		}
		Host.Run (2);
		Assert.Null (GameObject.Find ("Gnat"));
		Assert.Equal (at, GameObject.Find ("GnatExplosion(Clone)").transform.position);
		Assert.Empty (errors);
	}

	[Fact]
	public void AnUnknownKeyNameGivesTheUsageAndExitCode2 ()
	{
		Assert.Equal (2, typeof(Levels).Assembly.EntryPoint.Invoke (null, new object[] { new[] { "10", "Foo@10" } }));
	}
}
