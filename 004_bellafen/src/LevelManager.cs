using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	public const string UNLOCK_KEY = "Unlocked";
	public const string PROGRESS_KEY = "Progress";

	public const int NO_SAVEPOINT = 0;
	public const int LEVEL_ENTRANCE = 1;
	
	//
	// Loading configs
	//
	[Serializable]
	public class LevelFading
	{
		public float screenFadeIn = 1f;
		public float soundFadeIn = 1f;
		public float screenFadeOut = 2f;
		public float soundFadeOut = 2f;
		public float minimumLoadTime = 2f;

		public LevelFading ()
		{
		}

		/// <summary>
		/// Create a new instance with all values multiplied by the given factor.
		/// </summary>
		public LevelFading Multiply (float factor)
		{
			return Multiply (factor, factor);
		}

		/// <summary>
		/// Create a new instance with all values multiplied by the given factor for fades and sounds.
		/// </summary>
		public LevelFading Multiply (float fadeFactor, float soundFactor)
		{
			var copy = Clone ();
			copy.screenFadeIn *= fadeFactor;
			copy.soundFadeIn *= soundFactor;
			copy.screenFadeOut *= fadeFactor;
			copy.soundFadeOut *= soundFactor;
			copy.minimumLoadTime *= fadeFactor;
			return copy;
		}

		public LevelFading Clone () {
			return new LevelFading () {
				screenFadeIn = this.screenFadeIn,
				soundFadeIn = this.soundFadeIn,
				screenFadeOut = this.screenFadeOut,
				soundFadeOut = this.soundFadeOut,
				minimumLoadTime = this.minimumLoadTime
			};
		}

		public override string ToString () {
			return string.Format ("[LevelFading In: {0}/{1}, Out: {2}/{3}, Min: {4}]",
			                      screenFadeIn, soundFadeIn,
			                      screenFadeOut, soundFadeOut,
			                      minimumLoadTime);
		}
	}
	public static LevelFading defaultFading = new LevelFading ();
	public static LevelFading loadFading = new LevelFading () {
		screenFadeOut = 1f,
		soundFadeOut = 1f
	};

	//
	// Private/Protected properties
	//
	private static LevelManager _sharedInstance = null;

	//
	// Public properties
	//
	[HideInInspector]
	public string lastLevel = null;
	[HideInInspector]
	public int lastSavepoint = LEVEL_ENTRANCE;
	[HideInInspector]
	public string[] levelNames;
	[NonSerialized]
	public LevelFading levelFading = null;

	/// <summary>
	/// The shared instance
	/// </summary>
	public static LevelManager SharedInstance {
		get {
			if (_sharedInstance == null) {
				_sharedInstance = FindObjectOfType(typeof(LevelManager)) as LevelManager;
				if (_sharedInstance == null) {
					var managerObject = new GameObject("LevelManager");
					managerObject.transform.parent = Containers.Persistent.transform;
					_sharedInstance = managerObject.AddComponent<LevelManager>();
				}
			}
			
			return _sharedInstance;
		}
	}

	//
	// Start and level load
	//
	[HideInInspector]
	public string FeistVersion = "Unknown";

	/// <summary>
	/// The highest level unlocked by player
	/// </summary>
	public static int Unlocked {
		get {
			// A non-negative forcedUnlock overrides storage for both reads and writes, so unlocks
			// during that time are never saved.
			if (forcedUnlock >= 0) {
				return forcedUnlock;
			} else {
				return Storage.GetIntValue(UNLOCK_KEY);
			}
		}

		set {
			if (forcedUnlock >= 0) {
				forcedUnlock = value;
			} else {
				Storage.SetValue (UNLOCK_KEY, value);
			}
		}
	}
	/// <summary>
	/// If true, player has played more than the intro cutscene.
	/// </summary>
	public static bool HasUnlocked {
		get {
			// Returns false when the title level is not found (-1) and Unlocked is still 0 or
			// below.
			int titleLevel = SharedInstance.FindLevel("*Title*");
			return Unlocked > titleLevel;
		}
	}

	/// <summary>
	/// The level the player got to
	/// </summary>
	public static int Progress {
		get {
			return Storage.GetIntValue(PROGRESS_KEY);
		}
		set {
			Storage.SetValue(PROGRESS_KEY, value);
		}
	}
	/// <summary>
	/// If true, player has played more than the intro cutscene.
	/// </summary>
	public static bool HasProgress {
		get {
			int titleLevel = SharedInstance.FindLevel("*Title*");
			return Progress > titleLevel;
		}
	}
	
	/// <summary>
	/// Indicates wether testing mode is on or off.
	/// </summary>
	public static bool TestingMode {
		get;
		set;
	}

	/// <summary>
	/// The main entrance of the level
	/// </summary>
	public LevelEntrance MainEntrance {
		get {
			return mainEntrance;
		}
	}
	
	/// <summary>
	/// All the savepoints
	/// </summary>
	public System.Collections.Generic.List<Savepoint> Savepoints {
		get {
			return savepoints;
		}
	}

	/// <summary>
	/// The transition configuration currently used.
	/// 
	/// This property is only valid while a level is being played, load screens
	/// will return the default config.
	/// </summary>
	public LevelFading FadeConfiguration {
		get {
			if (levelFading != null) {
				return levelFading;
			}
			return LevelManager.defaultFading;
		}
	}

	/// <summary>
	/// Indicates wether the level manager is currently loading a level.
	/// </summary>
	public bool IsLoadingLevel {
		get;
		set;
	}
	//
	// Protected properties
	//
	protected string firstLevel = null;
	protected LevelEntrance mainEntrance;
	protected System.Collections.Generic.List<Savepoint> savepoints;
	protected bool firstLoad = true;

	/// <summary>
	/// Force the level to be unlocked
	/// </summary>
	public static int forcedUnlock = -1;

	//
	// Methods
	//
	/// <summary>
	/// Get a level name by index.
	/// </summary>
	public string LevelName (int index)
	{
		// Bounds are checked against the build's level count, not levelNames.Length; the two
		// arrays must match.
		if (index < 0 || index >= Application.levelCount) {
			throw new IndexOutOfRangeException ();
		}
		return levelNames [index];
	}

	/// <summary>
	/// Find a level by partial name, optionally supporting wildcards *.
	/// </summary>
	public int FindLevel (string match)
	{
		var levels = levelNames;
		// Wildcards are applied after escaping: "*Title*" becomes ^.*Title.*$. The match is
		// case-insensitive, and -1 means no match.
		var pattern = "^" + Regex.Escape (match).
			Replace ("\\*", ".*").
			Replace ("\\?", ".") + "$";
		var regex = new Regex (pattern, RegexOptions.IgnoreCase);
		return Array.FindIndex (
			levels,
			(n) => {
				return regex.IsMatch (n);
			}
		);
	}

	/// <summary>
	/// Gets the current level identifier (can be used to get savepoints after level load).
	/// </summary>
	protected int CurrentLevelIdentifier ()
	{
		return Application.loadedLevel;
	}

	/// <summary>
	/// Triggers a savepoint, saving the current progress.
	/// </summary>
	/// <param name="point">Savepoint that save is requested from</param>
	public void TriggerSavepoint (Savepoint point)
	{
		if (this.savepoints == null) return;
		var index = this.savepoints.IndexOf (point);
		if (index < 0) return;
		
		// Apply savepoint
		if (index > this.lastSavepoint) {
			this.lastLevel = Application.loadedLevelName;
			this.lastSavepoint = index;
		}
	}

	/// <summary>
	/// Triggers a reset of the game state the savepoint at the given index.
	/// </summary>
	public bool Restore (int savepointIndex)
	{
		// Check for level entrance
		if (savepointIndex == LevelManager.LEVEL_ENTRANCE) {
			if (this.mainEntrance == null) {
				return false;
			}
			this.mainEntrance.Entry();
			return true;
		}

		// Index 0 (NO_SAVEPOINT) passes this check but hits a null entry below; EnterLevel returns
		// early for it before calling Restore.
		if (savepointIndex < 0 || savepointIndex >= this.savepoints.Count) {
			return false;
		}
		
		// Restore savepoints
		for (var i = 0; i <= savepointIndex; i++) {
			if (this.savepoints [i] != null) {
				this.savepoints [i].Restore();
			}
		}
		
		// Do the entry procedure
		this.savepoints [savepointIndex].Entry();
		
		return true;
	}

	/// <summary>
	/// Start a new game
	/// </summary>
	/// <param name="fadeOut">Optional custom fade parameters</param>
	public Coroutine NewGame (LevelFading fadeOut = null)
	{
		if (IsLoadingLevel) {
			return null;
		}

		var intro = FindLevel ("*Intro*");
		if (intro < 0) {
			Debug.LogError ("Intro level not found.");
			return null;
		}

		return StartCoroutine (LoadLevelCoroutine (null, intro, LoadLevelTrigger.NewGame, fadeOut));
	}

	/// <summary>
	/// Reload the current level
	/// </summary>
	/// <param name="fadeOut">Optional custom fade parameters</param>
	public Coroutine ReloadLevel (LevelFading fadeOut = null)
	{
		if (IsLoadingLevel) {
			return null;
		}

		return StartCoroutine (LoadLevelCoroutine (null, Application.loadedLevel, LoadLevelTrigger.Restart, fadeOut));
	}

	/// <summary>
	/// Load next level
	/// </summary>
	/// <param name="fadeOut">Optional custom fade parameters</param>
	public Coroutine LoadNextLevel (LevelFading fadeOut = null)
	{
		if (IsLoadingLevel) {
			return null;
		}

		var nextLevel = Application.loadedLevel + 1;
		// After the last scene this wraps around to scene 0.
		if (nextLevel >= Application.levelCount) {
			nextLevel = 0;
		}
		return StartCoroutine (LoadLevelCoroutine (null, nextLevel, LoadLevelTrigger.NextLevel, fadeOut));
	}

	/// <summary>
	/// Resume the game using the <see cref="Progress"/> property
	/// </summary>
	/// <param name="fadeOut">Optional custom fade parameters</param>
	public Coroutine LoadLatestLevel (LevelFading fadeOut = null)
	{
		if (IsLoadingLevel) {
			return null;
		}

		// Clamped because stored progress can point outside the current build.
		var level = Mathf.Clamp (Progress, 0, Application.levelCount-1);
		return StartCoroutine (LoadLevelCoroutine (null, level, LoadLevelTrigger.ContinueGame, fadeOut));
	}

	/// <summary>
	/// Loads a level by name
	/// </summary>
	/// <param name="name">Name of the scene</param>
	/// <param name="fadeOut">Optional custom fade parameters</param>
	public Coroutine LoadLevel (string name, LevelFading fadeOut = null)
	{
		if (IsLoadingLevel) {
			return null;
		}

		var trigger = LoadLevelTrigger.LoadNamed;
		if (Application.loadedLevelName == name) {
			trigger = LoadLevelTrigger.RestartNamed;
		}
		return StartCoroutine (LoadLevelCoroutine (name, 0, trigger, fadeOut));
	}

	/// <summary>
	/// Loads a level by build index
	/// </summary>
	/// <param name="number">Number of the scene in the build settings</param>
	/// <param name="fadeOut">Optional custom fade parameters</param>
	public Coroutine LoadLevel (int number, LevelFading fadeOut = null)
	{
		if (IsLoadingLevel) {
			return null;
		}

		var trigger = LoadLevelTrigger.LoadNamed;
		if (Application.loadedLevel == number) {
			trigger = LoadLevelTrigger.RestartNamed;
		}
		return StartCoroutine (LoadLevelCoroutine (null, number, trigger, fadeOut));
	}

	/// <summary>
	/// All the level loading methods above eventually call this coroutine. It's the one and only place
	/// where level fading is handled, the actual loading and transition to the next level.
	/// </summary>
	/// <returns>Coroutine object</returns>
	/// <param name="name">Name of the level to load</param>
	/// <param name="number">Number of the level to load (build index)</param>
	/// <param name="trigger">Trigger of the level load</param>
	/// <param name="fadeOut">Optional custom fade parameters</param>
	protected IEnumerator LoadLevelCoroutine (string name, int number, LoadLevelTrigger trigger, LevelFading fadeOut)
	{
		IsLoadingLevel = true;

		if (fadeOut == null) {
			fadeOut = FadeConfiguration;
		}

		var loadLevelargs = new LoadLevelEventArgs (number, name, trigger);
		GlobalEvents.Bus.Fire ("WILL_LOAD_LEVEL", this, loadLevelargs);

		bellafen.Input.Switch.Board.IsPaused = true;
		FollowListener.SharedInstance.follow = false;

		SoundChannel ingameChannel = null;
		CameraFader fader = null;
		// The whole fade and wait is skipped when all three durations are zero.
		if (fadeOut.screenFadeOut > 0f || fadeOut.soundFadeOut > 0f || loadLevelargs.MinTimeBeforeLoad > 0f) {
			
			// Start all animations
			if (fadeOut.screenFadeOut > 0f) {
				fader = Camera.main.GetComponent<CameraFader>();
				if (fader != null) {
					fader.FadeOut (fadeOut.screenFadeOut);
				}
			}
			if (fadeOut.soundFadeOut > 0f) {
				ingameChannel = SoundChannel.FindChannel ("Ingame");
				if (ingameChannel != null) {
					ingameChannel.FadeTo (fadeOut.soundFadeOut, 0f);
				}
			}

			// Wait
			var maxFade = Mathf.Max (fadeOut.screenFadeOut, Mathf.Max (fadeOut.soundFadeOut, loadLevelargs.MinTimeBeforeLoad));
			// The extra 0.1s lets the longest fade finish completely before the scene is swapped.
			yield return Wait.ForUnscaledSeconds (this, maxFade + 0.1f);
		}

		// A game-over Restart keeps lastSavepoint so the player respawns at the checkpoint; every
		// other trigger starts from the entrance.
		var reset = trigger != LoadLevelTrigger.Restart;
		if (reset) {
			// Reset last savepoint on manual level start
			this.lastSavepoint = LEVEL_ENTRANCE;
		}

		// Call level load
		var loadStart = Time.realtimeSinceStartup;
		GlobalEvents.Bus.Fire ("LOAD_LEVEL", this, loadLevelargs);
		// Gameplay is frozen while loading; waits therefore use unscaled or real time, or they
		// would never finish.
		Time.timeScale = 0f;
		AsyncOperation op;
		if (name != null) {
			op = Application.LoadLevelAsync (name);
		} else {
			op = Application.LoadLevelAsync (number);
		}

		yield return op;

		LoadFadingConfig ();

		// Ensure a minimum load time (e.g. for loading screens)
		var loadTime = Time.realtimeSinceStartup - loadStart;
		if (loadTime < fadeOut.minimumLoadTime) {
			yield return Wait.ForRealSeconds (this, fadeOut.minimumLoadTime - loadTime);
		} else {
			// Allow a few frames after the load to stabilize the level
			for (var i=0; i<3; i++) {
				yield return null;
			}
		}

		// Resume game
		Time.timeScale = 1f;
		FollowListener.SharedInstance.follow = true;
		bellafen.Input.Switch.Board.IsPaused = false;

		// Fade in
		var fadeIn = FadeConfiguration;
		// The sound fade-in only runs when a sound fade-out ran in this transition, because
		// ingameChannel stays null otherwise.
		if (ingameChannel != null) {
			ingameChannel.FadeTo (fadeIn.soundFadeIn, 1f);
		}
		fader = Camera.main.GetComponent<CameraFader>();
		if (fader != null) {
			fader.FadeIn (fadeIn.screenFadeIn);
		}

		// IsLoadingLevel stays true until the fade-in has started, so every public load call is
		// ignored until then.
		IsLoadingLevel = false;

		GlobalEvents.Bus.Fire ("HAS_LOADED_LEVEL", this, new LoadLevelEventArgs (Application.loadedLevel, Application.loadedLevelName, trigger));

	}

	//
	// Unity messages
	//

	void Start () {
		if (TestingMode) {
			firstLevel = Application.loadedLevelName;
		}
		LoadFadingConfig ();
		OnLevelLoad (TestingMode);
	}

	void OnLevelWasLoaded () {
		// firstLevel is cleared as soon as a different scene loads, so later returns to the
		// testing scene do not count as first.
		if (this.firstLevel != Application.loadedLevelName) {
			this.firstLevel = null;
		}
		OnLevelLoad (Application.loadedLevelName == firstLevel);
	}

	/// <summary>
	/// Called when a new level is loaded.
	/// </summary>
	/// <param name="firstLevel">If set to <c>true</c> it's the first level in that session.</param>
	protected void OnLevelLoad (bool firstLevel) {
		// Check we are still the singleton
		if (SharedInstance != this) {
			GameObject.Destroy (gameObject);
			return;
		}

		// Move ourselves outside the model so we don't get deleted
		transform.parent = Containers.Persistent.transform;

		// Track Progress and Unlocked
		if (Application.loadedLevel == Application.levelCount-1) {
			// Ending
			Progress = 0;
		} else if (Application.loadedLevel > Progress) {
			// New progress
			Progress = Application.loadedLevel;
		}
		if (Application.loadedLevel > Unlocked) {
			// New unlock
			Unlocked = Application.loadedLevel;
		}

		// Reset last savepoint
		if (Application.loadedLevelName != this.lastLevel) {
			if (!TestingMode) {
				this.lastSavepoint = LEVEL_ENTRANCE;
			} else {
				if (!firstLevel)
					this.lastSavepoint = LEVEL_ENTRANCE;
				else if (this.lastSavepoint == LEVEL_ENTRANCE)
					this.lastSavepoint = NO_SAVEPOINT;
			}
		}
		
		// Load level entrances
		LoadEntrances ();

		// Trigger level start
		EnterLevel ();

		// Save last level
		this.lastLevel = Application.loadedLevelName;
		
		// Ensure fade in
		var fader = Camera.main.GetComponent<CameraFader>();
		if (fader != null) {
			// The screen starts fully faded; only the very first load fades in here, and later
			// loads fade in from LoadLevelCoroutine.
			fader.SetAlpha(1f);
			if (this.firstLoad) {
				fader.FadeIn();
			}
		}
		Relations.ClearCache ();
		this.firstLoad = false;
	}

	void OnApplicationQuit () {
		// Fires the unload events with level -1 so listeners can clean up when the application
		// quits.
		var args = new LoadLevelEventArgs (-1, null, LoadLevelTrigger.Quit);
		GlobalEvents.Bus.Fire ("WILL_LOAD_LEVEL", this, args);
		GlobalEvents.Bus.Fire ("LOAD_LEVEL", this, args);
	}

	/// <summary>
	/// Load level transition config.
	/// </summary>
	protected void LoadFadingConfig () {
		var configs = FindObjectsOfType<LevelFadeConfig> ();
		if (configs.Length == 0) {
			levelFading = null;
		} else {
			// When several configs exist, only the first found is used.
			if (configs.Length > 1) {
				Debug.LogWarning ("Multiple LevelFadeConfig in scene: " + Application.loadedLevelName);
			}
			levelFading = configs [0].GetConfig ();
		}
	}

	/// <summary>
	/// Load and sort all entrances and savepoints in the level.
	/// </summary>
	public void LoadEntrances () {
		var entrances = FindObjectsOfType<LevelEntrance> ();
		// Only an exact LevelEntrance counts as the main entrance; subclasses such as Savepoint
		// are excluded. If several exist, whichever FindObjectsOfType returns first wins.
		this.mainEntrance = entrances.FirstOrDefault(entrance => entrance.GetType () == typeof(LevelEntrance));
		// Entrances are sorted left to right by x, then two nulls are prepended so list indices
		// line up with NO_SAVEPOINT (0) and LEVEL_ENTRANCE (1); the leftmost savepoint is index 2.
		// Restore and TriggerSavepoint rely on this offset.
		this.savepoints = entrances.OfType<Savepoint>().OrderBy(point => point.transform.position.x).Prepend((Savepoint)null).Prepend((Savepoint)null).ToList();
	}

	/// <summary>
	/// Restore current level progress.
	/// </summary>
	protected void EnterLevel () {
		if (this.lastSavepoint == NO_SAVEPOINT) {
			return;
		}

		if (string.IsNullOrEmpty (this.lastLevel) || this.lastLevel == Application.loadedLevelName) {
			if (Restore (this.lastSavepoint)) {
				return;
			}
		}

		this.lastSavepoint = LEVEL_ENTRANCE;
		Restore (this.lastSavepoint);
	}
}
