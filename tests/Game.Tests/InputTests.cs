using bellafen.Input;
using UnityEngine;
using Xunit;

public class InputTests : HostFixture
{
	[Fact]
	public void AHeldKeyGivesTheActionOnceDownAndWhileHeld ()
	{
		var board = InputBoard ();
		// The board needs one frame to set itself up.
		Host.Step ();
		Input.Press (KeyCode.UpArrow);
		Host.Step ();
		Assert.True (board.GetKey (InputManager.Jump));
		Assert.True (board.GetKeyDown (InputManager.Jump));
		// The down state is used up by the first read within a frame.
		Assert.False (board.GetKeyDown (InputManager.Jump));
		Assert.True (InputManager.AnyKeyDown ());
		Host.Step ();
		Assert.False (board.GetKeyDown (InputManager.Jump));
		Assert.True (board.GetKey (InputManager.Jump));

		Input.Press (KeyCode.LeftArrow);
		Host.Step ();
		// The left arrow gives Walk -1.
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
		Assert.Equal ("Press up", InputManager.ReplaceInputNames ("Press {Jump}"));
		// Remapping takes the next key that is pressed and released.
		board.RemapOutput (board.GetOutput ("KeyboardJump"));
		Host.Step ();
		Input.Press (KeyCode.Space);
		Host.Step ();
		Input.Release (KeyCode.Space);
		Host.Step ();
		Assert.False (board.IsRemapping);
		Assert.Equal ("Press space", InputManager.ReplaceInputNames ("Press {Jump}"));
		Object.Destroy (board.gameObject);
		// Destroying the board is what writes the mapping to PlayerPrefs.
		Host.Step ();
		Assert.Contains ("space", PlayerPrefs.GetString ("Main:2:Output:KeyboardJump"));

		Host.Reset ();
		// A fresh board loads the saved mapping, so space jumps and up no longer does.
		ResetInput ();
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
}
