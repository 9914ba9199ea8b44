// The host's scene data: each level of the game as the objects and components it holds.
using UnityEngine;

static class Levels
{
	public static void Register ()
	{
		Host.Levels.Add (new System.Collections.Generic.KeyValuePair<string, System.Action> ("Title", Title));
	}

	static void Title ()
	{
		var camera = new GameObject ("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera> ();
		camera.AddComponent<AudioListener> ();
		camera.AddComponent<CameraTransparencySortMode> ();

		var gui = new GameObject ("_GUI");
		gui.AddComponent<FantasticStatistics> ();
	}
}
