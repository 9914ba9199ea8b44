using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// Each test starts from an empty scene, time zero and a data folder of its own.
public abstract class HostFixture : IDisposable
{
	protected readonly string dataFolder = Path.Combine (Path.GetTempPath (), "game-tests-" + Guid.NewGuid ().ToString ("N"));

	protected HostFixture ()
	{
		Host.Reset ();
		Host.DataFolder = dataFolder;
		ResetInput ();
		// the sound channels found in the game's one run, which live across its levels
		typeof(SoundChannel).GetField ("channels", BindingFlags.Static | BindingFlags.NonPublic).SetValue (null, null);
	}

	/// The input actions are set up once a run, on the board that lives across the levels.
	protected static void ResetInput ()
	{
		typeof(InputManager).GetField ("initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue (null, false);
	}

	/// The board "Main" with the game's actions, as the start's first scene makes it.
	protected static bellafen.Input.Switch InputBoard ()
	{
		var input = new GameObject ("Input");
		var board = input.AddComponent<bellafen.Input.Switch> ();
		input.AddComponent<InputManager> ();
		return board;
	}

	public void Dispose ()
	{
		Host.Reset ();
		if (Directory.Exists (dataFolder))
			Directory.Delete (dataFolder, true);
	}

	/// The input board, the creatures' global part and a long ground, as a play level holds them.
	protected static void PlayGround ()
	{
		InputBoard ();
		new GameObject ("_WightGlobal").AddComponent<WightGlobal> ();
		var ground = Box ("Ground", new Vector3 (0, -0.5f, 0));
		ground.GetComponent<BoxCollider> ().size = new Vector3 (200, 1, 10);
		ground.AddComponent<Identity> ().Id = "Ground";
	}

	/// Presses a key for one frame, then runs frames more.
	protected static void Key (KeyCode key, int frames = 60)
	{
		Input.Press (key);
		Host.Step ();
		Input.Release (key);
		Host.Run (frames);
	}

	/// The errors and exceptions that the game logs from now on.
	protected static System.Collections.Generic.List<string> Errors ()
	{
		var errors = new System.Collections.Generic.List<string> ();
		Application.logMessageReceived += (message, trace, type) => {
			if (type == LogType.Error || type == LogType.Exception)
				errors.Add (message);
		};
		return errors;
	}

	protected static bool Drew (string text)
	{
		return GUI.LastFrameText.Contains (text);
	}

	protected static GameObject Box (string name, Vector3 position, bool body = false, bool trigger = false)
	{
		var go = new GameObject (name);
		go.transform.position = position;
		go.AddComponent<BoxCollider> ().isTrigger = trigger;
		if (body)
			go.AddComponent<Rigidbody> ();
		return go;
	}
}
