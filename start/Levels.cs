// The host's scene data: each level of the game as the objects and components it holds.
using System.Collections.Generic;
using UnityEngine;

static class Levels
{
	public static void Register ()
	{
		Host.Levels.Add (new KeyValuePair<string, System.Action> ("Splash", Splash));
		Host.Levels.Add (new KeyValuePair<string, System.Action> ("Title", Title));
	}

	static GameObject MainCamera ()
	{
		var camera = new GameObject ("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera> ();
		camera.AddComponent<AudioListener> ();
		camera.AddComponent<CameraFader> ();
		camera.AddComponent<CameraTransparencySortMode> ();
		return camera;
	}

	// The services that live across the levels.
	static void Services ()
	{
		var input = new GameObject ("Input");
		input.AddComponent<bellafen.Input.Switch> ();
		input.AddComponent<InputManager> ();

		new GameObject ("Translations").AddComponent<Translations> ();
		new GameObject ("SoundSystem").AddComponent<SoundSystem> ();

		var services = new GameObject ("_Services");
		services.AddComponent<AchievementManager> ();
		services.AddComponent<Steam> ();
		services.AddComponent<GOGGalaxy> ();
	}

	static void Splash ()
	{
		Services ();
		MainCamera ();
		new GameObject ("Splash").AddComponent<SplashScreen> ().loadLevel = 1;
	}

	static void Title ()
	{
		MainCamera ();
		var gui = new GameObject ("_GUI");
		gui.AddComponent<FantasticStatistics> ();
	}
}
