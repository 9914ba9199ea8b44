/*
 * Loads the game's registered levels through Host and walks the shell with keys: the title menu
 * and its language option, a new game into the intro, the intro's title script, game over and
 * savepoints, the follow camera, a camera shake and the menu sets. Title copies the language file
 * and a titles script into dataFolder before loading level 1, so each test that calls it starts
 * from the same data. The skip test writes its own titles script and loads level 2 directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// The game's shell as the start joins it: the title menu, the intro's titles, the level flow and the camera.
public class ShellTests : HostFixture, IDisposable
{
	// Translations keeps the current language's texts for the game's one run; each test's own
	// Translations starts without them, and leaves none behind.
	public ShellTests () { ForgetTranslation (); }

	void IDisposable.Dispose ()
	{
		// The translation is cleared before the fixture tears down.
		ForgetTranslation ();
		Dispose ();
	}

	static void ForgetTranslation ()
	{
		// The field is static, so the target passed to SetValue is null.
		typeof(Translations).GetField ("_currentTranslation", BindingFlags.Static | BindingFlags.NonPublic).SetValue (null, null);
	}

	/// The start's title level with the start's data (the German translation, the intro's titles).
	void Title (string titles = null)
	{
		Directory.CreateDirectory (dataFolder);
		File.Copy (Path.Combine (AppContext.BaseDirectory, "data", "de.lang"), Path.Combine (dataFolder, "de.lang"));
		// A given script replaces the titles file copied from the data folder shipped with the
		// tests.
		File.WriteAllText (Path.Combine (dataFolder, "titles.txt"), titles ?? File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "data", "titles.txt")));
		// the player's language: English, the texts' own
		Translations.CurrentLanguage = "en";
		Levels.Register ();
		// Loads level index 1, the title, and runs 200 frames so the menu is drawn before keys
		// arrive.
		Host.LoadFirst (1);
		Host.Run (200);
	}

	[Fact]
	public void KeysOpenTheOptionsChangeTheLanguageGoBackAndQuit ()
	{
		Title ();
		Assert.True (Drew ("New Game") && Drew ("Options") && Drew ("Quit"));
		// No game has been started, so there is nothing to continue yet.
		Assert.False (Drew ("Continue"));
		Key (KeyCode.DownArrow);
		Key (KeyCode.Return);
		Assert.True (Drew ("Language"));
		// In the options menu, right arrow moves the language on to "de", and the menu redraws in
		// German.
		Key (KeyCode.RightArrow);
		Assert.Equal ("de", Translations.CurrentLanguage);
		Assert.True (Drew ("Sprache"));
		// Escape goes back to the main menu, now drawn in German.
		Key (KeyCode.Escape);
		Assert.True (Drew ("Optionen") && Drew ("Beenden"));
		Assert.False (Drew ("Sprache"));
		Key (KeyCode.DownArrow);
		// Down from Options selects Quit, and Return ends the run.
		Key (KeyCode.Return, 1);
		Assert.True (Host.QuitRequested);
	}

	[Fact]
	public void NewGameLoadsTheIntroAndTheTitleThenOffersToContinue ()
	{
		Title ();
		// Return picks New Game; 240 frames cover the load of the intro.
		Key (KeyCode.Return, 240);
		Assert.Equal ("Intro", Application.loadedLevelName);
		LevelManager.SharedInstance.LoadLevel ("Title");
		Host.Run (400);
		Assert.Equal ("Title", Application.loadedLevelName);
		// After a game has started, the title offers Continue in place of New Game.
		Assert.True (Drew ("Continue"));
		Assert.False (Drew ("New Game"));
	}

	[Fact]
	public void ATitleScriptPlaysItsChaptersAndThenLoadsTheNextLevel ()
	{
		// Header lines before the first "----" hold the settings; chapters are separated by
		// "----"; lines starting with # or // are not shown; the space markup splits "Left" and
		// "Right" into separate texts and is not drawn itself.
		Title ("display = fade\nfade = 0.25, hold = 0.5\n----\n# not shown\nFirst words\n----\nhold = 1\n// not shown either\nLeft<space:20>Right\n");
		LevelManager.SharedInstance.LoadLevel ("Intro");
		var shown = new List<string> ();
		// Steps until Level1 loads or 600 frames pass, collecting the text drawn in each frame.
		for (var i = 0; i < 600 && Application.loadedLevelName != "Level1"; i++) {
			Host.Step ();
			shown.AddRange (GUI.LastFrameText);
		}
		Assert.Equal ("Level1", Application.loadedLevelName);
		Assert.Contains ("First words", shown);
		Assert.Contains ("Left", shown);
		Assert.Contains ("Right", shown);
		Assert.DoesNotContain (shown, s => s.Contains ("shown") || s.Contains ("space"));
	}

	/// <summary>
	/// A trigger box at height 1 on the given x, carrying the Savepoint that the player reaches by
	/// standing in it.
	/// </summary>
	static Savepoint Point (string name, float x)
	{
		var go = new GameObject (name);
		go.transform.position = new Vector3 (x, 1, 0);
		go.AddComponent<BoxCollider> ().isTrigger = true;
		return go.AddComponent<Savepoint> ();
	}

	[Fact]
	public void GameOverReloadsTheLevelAtTheFurthestSavepointReached ()
	{
		Host.Levels.Add (new KeyValuePair<string, Action> ("Level", () => {
			Levels.CameraRig ();
			InputBoard ();
			new GameObject ("LevelManager").AddComponent<LevelManager> ().levelNames = new[] { "Level" };
			// the title's listener, which the level loads pause and resume
			new GameObject ("FollowListener").AddComponent<FollowListener> ();
			new GameObject ("Reference").AddComponent<Reference> ();
			Levels.Player (new Vector3 (-5, 1, 0));
			// The entrance at x 0 is where the player starts; savepoints A and B lie at 10 and 20.
			new GameObject ("Entrance").AddComponent<LevelEntrance> ().transform.position = new Vector3 (0, 1, 0);
			Point ("A", 10);
			Point ("B", 20);
			new GameObject ("GameOver").AddComponent<GameOver> ();
		}));
		Host.LoadFirst (0);
		Host.Run (5);
		var player = Reference.Player;
		Assert.Equal (0f, player.transform.position.x, 1);
		// The player reaches B and then goes back to A, so the furthest savepoint reached is B, at
		// 20.
		player.transform.position = new Vector3 (20, 1, 0);
		Host.Run (5);
		player.transform.position = new Vector3 (10, 1, 0);
		Host.Run (5);
		var gameOver = 0;
		EventHandler<EventArgs> count = (sender, args) => gameOver++;
		GlobalEvents.Bus.Consume ("GAME_OVER", count);
		GlobalEvents.Bus.Fire ("HITPOINTS_DEPLETED", player.GetComponent<WightCore> (), new HitpointsEventArgs (1, 0));
		GlobalEvents.Bus.Consume ("GAME_OVER", count, false);
		// The count is read without running a frame, so GAME_OVER was fired during the
		// HITPOINTS_DEPLETED Fire call itself.
		Assert.Equal (1, gameOver);
		// a key once the first second has passed cuts the wait short
		Host.Run (70);
		// Return cuts the wait short; the old player is destroyed and the new one appears at B.
		Key (KeyCode.Return, 300);
		Assert.True (player == null);
		Assert.Equal (20f, Reference.Player.transform.position.x, 1);
	}

	[Fact]
	public void TheFollowCameraMovesTowardItsTarget ()
	{
		GameObject target = null;
		Camera camera = null;
		Host.Build (() => {
			camera = Levels.CameraRig ();
			new GameObject ("Reference").AddComponent<Reference> ();
			target = new GameObject ("Player");
		});
		Host.Run (2);
		var rig = camera.transform.parent;
		// After 15 frames the rig is only partway to the target's x of 10; after 200 more it has
		// reached x 10 and y 4.
		target.transform.position = new Vector3 (10, 5, 0);
		Host.Run (15);
		Assert.InRange (rig.position.x, 1f, 9f);
		Host.Run (200);
		Assert.Equal (10f, rig.position.x, 1);
		Assert.Equal (4f, rig.position.y, 1);
	}

	[Fact]
	public void SecondaryTargetsPullTheCameraByTheirClampedPlaceInItsRange ()
	{
		Camera camera = null;
		Host.Build (() => {
			camera = Levels.CameraRig ();
			new GameObject ("Reference").AddComponent<Reference> ();
			new GameObject ("Player");
			// within the default 10 to 40 a third of the way, and beyond it, where it weighs nothing
			foreach (var x in new[] { -20f, 60f })
				Box ("Secondary", new Vector3 (x, 0, 0)).AddComponent<StrangeObject> ().secondaryCameraTarget = true;
		});
		Host.Run (300);
		// -20 × 0.5 × 2/3 ≈ -6.67, where 2/3 is one minus the third of the range, and the target
		// at 60 adds nothing.
		Assert.Equal (-20f * 0.5f * (2f / 3f), camera.transform.parent.position.x, 1);
	}

	[Fact]
	public void AShakeBlursTheCameraAndEndsAtTheCurvesEnd ()
	{
		Camera camera = null;
		Host.Build (() => camera = Levels.CameraRig ());
		var blur = camera.gameObject.AddComponent<CameraMotionBlur> ();
		// The blur starts off, so it can only be turned on by the shake.
		blur.enabled = false;
		Host.Run (2);
		new GameObject ("Quake").AddComponent<ShakeCamera> ();
		Host.Run (30);
		Assert.True (blur.enabled);
		// The camera's offset is measured from its parent rig, so any movement here comes from the
		// shake.
		Assert.True (camera.transform.localPosition.magnitude > 0.01f);
		Host.Run (40);
		Assert.False (blur.enabled);
	}

	[Fact]
	public void ASkipKeyDoesNotEndALaterChapterThatCannotBeSkipped ()
	{
		Directory.CreateDirectory (dataFolder);
		// Skipping is allowed after 1 second for every chapter, but the second chapter turns it
		// off and holds for 3 seconds.
		File.WriteAllText (Path.Combine (dataFolder, "titles.txt"), "display = fade\nskip = true, skipOnlyAfter = 1\n----\nfade = 0.1, hold = 0.2\nFirst\n----\nskip = false, fade = 0.1, hold = 3\nSecond\n");
		Levels.Register ();
		Host.LoadFirst (2);
		// Steps until the second chapter is drawn, or 300 frames pass.
		for (var i = 0; i < 300 && !Drew ("Second"); i++)
			Host.Step ();
		// past the first chapter's skipOnlyAfter, Escape must not end the second, unskippable one
		Host.Run (60);
		// Escape with 30 frames must leave the intro loaded and the second chapter on screen.
		Key (KeyCode.Escape, 30);
		Assert.Equal ("Intro", Application.loadedLevelName);
		Assert.True (Drew ("Second"));
	}

	[Fact]
	public void ActivatingASetKeepsTheBaseMenusTheFormerSetSharedOpen ()
	{
		Title ();
		var manager = FantasticMenuManager.Instance;
		var main = manager.menuSets[0].menuPrefabs[0];
		// The added "Demo" set shares the main menu prefab with the first set.
		manager.menuSets = manager.menuSets.Append (new FantasticMenuManager.MenuSet { setName = "Demo", menuPrefabs = new[] { main } }).ToArray ();
		manager.ActivateSet ("Demo");
		// Switching from Demo to Release must keep the shared main menu open, so New Game is still
		// drawn.
		manager.ActivateSet ("Release");
		Host.Run (5);
		Assert.True (Drew ("New Game"));
	}
}
