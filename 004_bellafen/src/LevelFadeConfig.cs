using UnityEngine;

/// <summary>
/// A level's own transition timings; LevelManager uses the first one it finds in a loaded level
/// instead of its defaults.
/// </summary>
public class LevelFadeConfig : MonoBehaviour {

	public LevelManager.LevelFading fading = new LevelManager.LevelFading ();

	public LevelManager.LevelFading GetConfig () {
		return fading;
	}
}
