// The start: it does the host's part of the game. It sets the data folder, registers the levels,
// builds the first scene's objects with the game's own components in code (as a scene file would),
// runs the frames given on the command line, pressing each KEY@FRAME, and prints what the last
// frame drew. The game's log is printed as it runs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main (string[] args)
	{
		int frames;
		if (args.Length == 0 || !int.TryParse (args[0], out frames)) {
			Console.Error.WriteLine ("usage: dotnet run --project start -- FRAMES [KEY@FRAME ...]");
			return 2;
		}
		var presses = new List<KeyValuePair<int, KeyCode>> ();
		for (var i = 1; i < args.Length; i++) {
			var parts = args[i].Split ('@');
			presses.Add (new KeyValuePair<int, KeyCode> (int.Parse (parts[1]), (KeyCode)Enum.Parse (typeof(KeyCode), parts[0], true)));
		}

		Host.DataFolder = Path.Combine (AppContext.BaseDirectory, "data");
		Levels.Register ();
		Host.LoadFirst (0);

		for (var frame = 1; frame <= frames && !Host.QuitRequested; frame++) {
			foreach (var press in presses) {
				if (press.Key == frame)
					Input.Press (press.Value);
				else if (press.Key == frame - 1)
					Input.Release (press.Value);
			}
			Host.Step ();
		}

		Console.WriteLine ("--- level " + Application.loadedLevel + " (" + Application.loadedLevelName + "), frame " + Time.frameCount + (Host.QuitRequested ? ", quit" : ""));
		Console.WriteLine ("--- the last frame drew:");
		foreach (var text in GUI.LastFrameText)
			Console.WriteLine (text);
		return 0;
	}
}
