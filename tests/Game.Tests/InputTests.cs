/*
 * Drives a board made by InputBoard with simulated keys, one frame at a time, and reads the mapped
 * actions back through the board and InputManager. GetKeyDown answers true once per press: a
 * second read in the same frame is already false. Remapping is checked from end to end: the new
 * key, the text that names it, the PlayerPrefs entry written when the board is destroyed, and a
 * fresh board that reads that entry back.
 */
using bellafen.Input;
using UnityEngine;
using Xunit;

public class InputTests : HostFixture
{
	[Fact]
	public void AHeldKeyGivesTheActionOnceDownAndWhileHeld ()
	{
		var board = InputBoard ();
		// One step lets the board start before any key is pressed.
		Host.Step ();
		Input.Press (KeyCode.UpArrow);
		Host.Step ();
		Assert.True (board.GetKey (InputManager.Jump));
		Assert.True (board.GetKeyDown (InputManager.Jump));
		Assert.False (board.GetKeyDown (InputManager.Jump));
		Assert.True (InputManager.AnyKeyDown ());
		Host.Step ();
		Assert.False (board.GetKeyDown (InputManager.Jump));
		Assert.True (board.GetKey (InputManager.Jump));

		Input.Press (KeyCode.LeftArrow);
		Host.Step ();
		// Left arrow gives -1 on Walk's linear value, and releasing it gives 0 on the next frame.
		Assert.Equal (-1f, board.GetLinear (InputManager.Walk));
		Assert.True (board.GetBinary (InputManager.Walk));
		Input.Release (KeyCode.LeftArrow);
		Host.Step ();
		Assert.Equal (0f, board.GetLinear (InputManager.Walk));
	}

	[Fact]
	public void ARemappedKeyIsSavedAndLoadedBackAndNamedInText ()
	{
		var board = InputBoard ();
		Host.Step ();
		// Braces around an output name are replaced with its key's name, "up" before the remap and
		// "space" after it.
		Assert.Equal ("Press up", InputManager.ReplaceInputNames ("Press {Jump}"));
		// Remapping waits for the next key; a press and release of Space completes it and ends
		// IsRemapping.
		board.RemapOutput (board.GetOutput ("KeyboardJump"));
		Host.Step ();
		Input.Press (KeyCode.Space);
		Host.Step ();
		Input.Release (KeyCode.Space);
		Host.Step ();
		Assert.False (board.IsRemapping);
		Assert.Equal ("Press space", InputManager.ReplaceInputNames ("Press {Jump}"));
		// The remap is stored when the board is destroyed, under an entry whose value then names
		// "space".
		Object.Destroy (board.gameObject);
		Host.Step ();
		Assert.Contains ("space", PlayerPrefs.GetString ("Main:2:Output:KeyboardJump"));

		Host.Reset ();
		ResetInput ();
		// A fresh board loads the stored remap, so Space now gives Jump and the up arrow no longer
		// does.
		board = InputBoard ();
		Host.Step ();
		Input.Press (KeyCode.Space);
		Host.Step ();
		Assert.True (board.GetKey (InputManager.Jump));
		Input.Release (KeyCode.Space);
		Input.Press (KeyCode.UpArrow);
		Host.Step ();
		Assert.False (board.GetKey (InputManager.Jump));
	}

	[Fact]
	public void AnOutputHoldingOnlyItsDefaultIdsGivesRemapsAndLoadsItsInputs ()
	{
		var board = InputBoard ();
		Host.Step ();
		var up = board.GetOutput ("KeyboardJump").GetInput (0);
		var c = board.GetOutput ("KeyboardPickupUse").GetInput (0);
		// as Unity's loader fills a serialized output: its default ids and nothing else
		System.Func<BinaryOutput> loaded = () => {
			var output = new BinaryOutput ();
			// Sets the private defaultInputIds field directly, leaving the output as bare as the
			// comment above describes.
			typeof(SwitchOutput).GetField ("defaultInputIds", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue (output, new[] { up.Serialize () });
			return output;
		};
		Assert.Equal (up.name, loaded ().GetInput (0).name);
		var remapped = loaded ();
		remapped.RemapInput (0, c);
		Assert.Equal (c.name, remapped.GetInput (0).name);
		var reloaded = loaded ();
		// An empty stored value leaves the default input in place.
		reloaded.Load ("");
		Assert.Equal (up.name, reloaded.GetInput (0).name);
		// a stored value short of the output's inputs is not loaded
		var walk = board.GetOutput ("KeyboardWalk");
		walk.Load (up.Serialize ());
		Assert.False (walk.IsUserModified);
	}
}
