using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Special treatment of collision sounds. Since collision sounds allow playback
/// of sound effects between any two materials of everything (rocks, wood, chairs &
/// the player), we need to take measures to avoid crazy sound playback output and
/// excess CPU usage.
/// 
/// StrangeObject assigns sounds to objects and allows playback of sounds between
/// any two objects in the collision event delegate StrangeObject.OnStrangeCollisionEnter. 
/// The delegate adds a call to CollisionSounds.PlaySoundForCollision() which then takes 
/// care of playing the correct sounds if the collision velocity is outside a certain 
/// range, while keeping a certain delay between each collision.
/// </summary>
public class CollisionSounds : MonoBehaviour {
	protected const string DefaultGroundType = "GrassGround";

	private static CollisionSounds _sharedInstance;
	public static CollisionSounds SharedInstance {
		get {
			// The instance is found or created lazily, so a scene without a CollisionSounds object
			// gets a new one on first use.
			if(_sharedInstance == null) {
				_sharedInstance = FindObjectOfType(typeof(CollisionSounds)) as CollisionSounds;

				if(_sharedInstance == null) {
					GameObject singleton = new GameObject("CollisionSounds");
					_sharedInstance = singleton.AddComponent<CollisionSounds>();
				}				
			}
			
			return _sharedInstance;
		}
	}
	
	/// <summary>
	/// Sounds with velocities that are below this threshold are not played.
	/// </summary>
	public float minSoundVelocity = .5f;

	/// <summary>
	/// Playback sounds with higher velocity with the same volume.
	/// </summary>
	public float maxSoundVelocity = 100f;

	/// <summary>
	/// Just in case you call this with objects with sounds that don't have @Hardness
	/// specified (which would be confusing), ignore collisions for at least this amount of seconds between two
	/// objects once there's a collision event involving those objects.
	/// </summary>
	public float reloadTime = 1f;
	
	/// <summary>
	/// Ignore collisions with the ground altogether for this amount of time.
	/// </summary>
	public float reloadTimeGround = 1f;

	/// <summary>
	/// Sounds to play for various hardnesses
	/// </summary>
	public GameObject mudPlaylist;
	public GameObject grassPlaylist;
	public GameObject woodPlaylist;
	public GameObject timberPlaylist;
	public GameObject rockPlaylist;

	/// <summary>
	/// Library of loaded playlists
	/// </summary>
	protected Dictionary<GameObject, Dictionary<Hardness, Sound>> library = new Dictionary<GameObject, Dictionary<Hardness, Sound>>();

	#region API

	/// <summary>
	/// This method is supposed to be called from StrangeObject.OnStrangeCollisionEnter, which is
	/// a delegate that's cleared before evey level load. Note: Make sure objects are unregistering
	/// in OnDestroy!
	/// </summary>
	public void PlaySoundForCollision(StrangeObject first, Collision collision) {

		var other = collision.gameObject.GetComponent<StrangeObject>();

		// Determine if the collision should be handled by the other object,
		// this can happen if both objects are strange objects
		if (other != null && other.GetInstanceID() > first.GetInstanceID()) {
			return;
		}

		// Hard silence hack, somewhat explainable by the fact that Unity doesn't call
		// all collision callbacks even though bodies can rotate & move at the same time:
		// http://docs.unity3d.com/Documentation/ScriptReference/MonoBehaviour.OnCollisionEnter.html
		// - "When the collisionOccurs between non-kinematic bodies, collisions must be reported 
		//    at fixed time intervals using FixedUpdate by calling GetContacts or GetContactPoints."
		//
		// This will prevent playing any sound on the object for the reload time,
		// which isn't great, but leads to the lowest effort from designers or artists.
		if (Time.time < first.silentUntil) {
			if (other == null || Time.time < other.silentUntil) {
				return;
			}
		}

		// Get velocity & calculate volume
		float sqrVelocity = collision.relativeVelocity.sqrMagnitude;
		float sqrLowThreshold = minSoundVelocity * minSoundVelocity;
		float sqrHighThreshold = maxSoundVelocity * maxSoundVelocity;

		// Don't play if the sound is below the lower threshold
		if(sqrVelocity < sqrLowThreshold) return;

		// Get hardnesses
		var one = first.hardness;
		var onePlaylist = LoadPlaylist(first.collisionPlaylist);

		// This value is always replaced in both branches below.
		var two = Hardness.MudGround;
		Dictionary<Hardness, Sound> twoPlaylist = null;

		// Collider on collision with another strange object
		if (other != null) {
			two = other.hardness;
			twoPlaylist = LoadPlaylist(other.collisionPlaylist);
		}

		// Collision with GroundX (GroundHits decorator)
		else {
			var groundType = Relations.ChildIdentitiesOf(collision.gameObject, "Ground").FirstOrDefault();
			if (groundType == null) {
				groundType = DefaultGroundType;
			}
			two = StrangeObject.HardnessOf(collision.gameObject);
			twoPlaylist = LoadGroundPlaylist(groundType);
		}

		// Volume rises linearly in squared speed between the two thresholds. With the defaults 0.5
		// and 100, a speed of 50 gives (2500−0.25)/(10000−0.25) ≈ 0.25, not 0.5.
		float volume = Mathf.Clamp01( (sqrVelocity - sqrLowThreshold) / (sqrHighThreshold - sqrLowThreshold) );

		// The first contact is read without a check, so a collision with no contacts would throw
		// here.
		Vector3 point = collision.contacts[0].point;

		// Load the sounds for each object's hardness

		Sound oneSound = LoadSound(onePlaylist, two);
		Sound twoSound = null;
		// A second sound is only loaded when the pair differs in playlist or hardness. Identical
		// materials would otherwise play the same sound twice.
		if (onePlaylist != twoPlaylist || one != two) {
			twoSound = LoadSound(twoPlaylist, one);
		}

		// Sorry, no sound! :-(
		if (oneSound == null && twoSound == null) {
			return;
		}

		// Play sounds at collision point
		if (oneSound != null) oneSound.Play(this, point, volume);
		if (twoSound != null) twoSound.Play(this, point, volume);

		// Reset reload time, but only if there is a sound played,
		// player can't interact with the non-sound on the player's side
		float reloadFor = reloadTime;
		if (other == null) {
			reloadFor = reloadTimeGround;
		}
		// Each object is only silenced if its own sound played, so an object whose playlist
		// produced nothing can still trigger a sound soon after.
		if (oneSound != null) first.silentUntil = Time.time + reloadFor;
		if (other != null && twoSound != null) other.silentUntil = Time.time + reloadFor;
	}

	/// <summary>
	/// Load playlist for the given ground type
	/// </summary>
	protected Dictionary<Hardness, Sound> LoadGroundPlaylist(string type) {
		GameObject playlistPrefab = null;
		// Ground names are matched through Relations.Compare. Unknown names leave no prefab, and
		// the result is null.
		if (Relations.Compare(type, "MudGround")) {
			playlistPrefab = mudPlaylist;
			
		} else if (Relations.Compare(type, DefaultGroundType)) {
			playlistPrefab = grassPlaylist;
			
		} else if (Relations.Compare(type, "WoodGround")) {
			playlistPrefab = woodPlaylist;
			
		} else if (Relations.Compare(type, "TimberGround")) {
			playlistPrefab = timberPlaylist;
			
		} else if (Relations.Compare(type, "RockGround")) {
			playlistPrefab = rockPlaylist;
		}
		return LoadPlaylist(playlistPrefab);
	}

	#endregion
	#region Helpers

	protected Dictionary<Hardness, Sound> LoadPlaylist(GameObject prefab) {
		if (prefab == null) return null;
		// Each prefab is created once and its hardness map is cached for the lifetime of this
		// component.
		if (library.ContainsKey(prefab)) {
			return library[prefab];
		}

		var playlistObject = Containers.CreateInstance<GameObject>(prefab, gameObject);
		var playlist = new Dictionary<Hardness, Sound>();
		var sounds = playlistObject.GetComponents<Sound>();

		foreach (var sound in sounds) {
			if (!sound.enabled || !sound.gameObject.activeInHierarchy) continue;

			// A Sound's soundName lists the hardnesses it covers, comma separated. A later sound
			// for the same hardness replaces an earlier one.
			var hardnesses = sound.soundName.Split(',');
			foreach (var hardnessString in hardnesses) {
				var hardness = StrangeObject.NameToHardness(hardnessString.Trim());
				if (hardness != Hardness.None) {
					playlist[hardness] = sound;
				}
			}
		}

		library[prefab] = playlist;

		return playlist;
	}

	protected Sound LoadSound(Dictionary<Hardness, Sound> playlist, Hardness hardness) {
		if (playlist == null) return null;

		if (playlist.ContainsKey(hardness)) {
			return playlist[hardness];
		}

		// When there is no exact entry, one fallback hardness is tried. Fallbacks are not chained.
		var fallback = StrangeObject.SoundFallback(hardness);
		if (fallback != Hardness.None && playlist.ContainsKey(fallback)) {
			return playlist[fallback];
		}

		return null;
	}

	#endregion
}
