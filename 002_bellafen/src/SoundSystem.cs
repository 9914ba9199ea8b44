using UnityEngine;

/// <summary>
/// Persistent singleton of the sound system.
/// </summary>
public class SoundSystem : MonoBehaviour {

	/// <summary>
	/// Singleton instance
	/// </summary>
	protected static SoundSystem instance;

	#region Startup

	/// <summary>
	/// Called when the script is loaded (instead of Start because
	/// SoundChannel might need it when it Starts).
	/// It parents itself to Containers.Persistent
	/// </summary>
	protected void Awake() {
		// Only the first instance survives; later copies destroy their whole game object.
		if (instance != null) {
			Destroy(gameObject);
		} else {
			instance = this;
			// Being parented under the persistent container keeps the singleton across level
			// loads.
			transform.parent = Containers.Persistent.transform;
		}
	}

	#endregion
	#region Update
	
	
	protected void Update() {
	}

	#endregion
}
