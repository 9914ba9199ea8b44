// The start: it does the host's part of the game. It sets the data folder, registers the levels,
// builds the first scene's objects with the game's own components in code (as a scene file would),
// runs the frames given on the command line, pressing each KEY@FRAME (or holding KEY@FROM-TO),
// and prints the bodies in the scene, the sounds playing and what the last frame drew. The game's
// log is printed as it runs. The run ends with the engine's quit (Host.Quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

static class Program
{
	static int Main (string[] args)
	{
		int frames;
		// a missing frame count, an unknown key name or a key without its frame gives the usage
		if (args.Length == 0 || !int.TryParse (args[0], out frames) || args.Skip (1).Any (a => !Enum.TryParse<KeyCode> (a.Split ('@')[0], true, out _) || !a.Contains ('@'))) {
			Console.Error.WriteLine ("usage: dotnet run --project start -- FRAMES [KEY@FRAME | KEY@FROM-TO ...]");
			return 2;
		}
		// KEY@FRAME presses a key for one frame, KEY@FROM-TO holds it from one frame to another
		var presses = new List<KeyValuePair<KeyCode, int[]>> ();
		for (var i = 1; i < args.Length; i++) {
			var parts = args[i].Split ('@');
			var range = parts[1].Split ('-');
			var from = int.Parse (range[0]);
			presses.Add (new KeyValuePair<KeyCode, int[]> ((KeyCode)Enum.Parse (typeof(KeyCode), parts[0], true), new[] { from, range.Length > 1 ? int.Parse (range[1]) : from }));
		}

		Host.DataFolder = Path.Combine (AppContext.BaseDirectory, "data");
		Levels.Register ();
		Host.LoadFirst (0);

		for (var frame = 1; frame <= frames && !Host.QuitRequested; frame++) {
			foreach (var press in presses) {
				if (press.Value[0] == frame)
					Input.Press (press.Key);
				else if (press.Value[1] == frame - 1)
					Input.Release (press.Key);
			}
			Host.Step ();
		}

		Console.WriteLine ("--- level " + Application.loadedLevel + " (" + Application.loadedLevelName + "), frame " + Time.frameCount + (Host.QuitRequested ? ", quit" : ""));
		Console.WriteLine ("--- the bodies in the scene:");
		foreach (var body in UnityEngine.Object.FindObjectsOfType<Rigidbody> ())
			if (body.transform.parent == null)
				Console.WriteLine (body.name + " at " + body.transform.position);
		Console.WriteLine ("--- the sounds playing:");
		foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource> ())
			if (source.isPlaying && source.clip != null)
				Console.WriteLine (source.clip.name + " on " + source.name);
		Console.WriteLine ("--- the last frame drew:");
		foreach (var text in GUI.LastFrameText)
			Console.WriteLine (text);
		Host.Quit ();
		return 0;
	}
}
