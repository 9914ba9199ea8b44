/*
 * Exercises the platform services and the achievement components against the Steamworks and Galaxy
 * APIs. The tests cover the ownership check and quitting, cloud storage through Storage's service
 * list, the date lock, the stats log file, and achievements earned by events, deaths, hurts and
 * leaving a level. Several tests change static state: the subscription flag, the registered
 * storage, the stored achievements and the TZ variable. Those tests restore it in finally blocks,
 * so the tests that follow start clean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galaxy.Api;
using Steamworks;
using UnityEngine;
using Xunit;

public class PlatformTests : HostFixture
{
	[Fact]
	public void SteamQuitsWhenTheGameIsNotOwnedAndStaysOffWithoutTheCheck ()
	{
		// With checkSubscription on and the subscription flag not set by this test, the component
		// asks the host to quit within two frames.
		Host.Build (() => {
			var owned = new GameObject ("Steam").AddComponent<Steam> ();
			owned.appId = 480;
			owned.checkSubscription = true;
		});
		Host.Run (2);
		Assert.True (Host.QuitRequested);

		// Host.Reset clears the quit request before the second case. There, without the check,
		// Steam neither quits nor reports itself initialised.
		Host.Reset ();
		Steam steam = null;
		Host.Build (() => {
			steam = new GameObject ("Steam").AddComponent<Steam> ();
			steam.appId = 480;
		});
		Host.Run (2);
		Assert.False (Host.QuitRequested);
		Assert.False (steam.Initialized);
	}

	[Fact]
	public void AchievementsReachTheServicesEvenWhenEarnedBeforeAnyIsReady ()
	{
		// Marks the game as owned so Steam can start. It is set back to false in finally.
		SteamApps.Subscribed = true;
		try {
			GameObject services = null;
			// The achievement is earned in this first build, while only the manager exists and no
			// platform service is running.
			Host.Build (() => {
				services = new GameObject ("_Services");
				services.AddComponent<AchievementManager> ();
				var earned = new GameObject ("earned");
				// The object is activated after the component is added, so its OnEnable runs with
				// the identifier already set.
				earned.SetActive (false);
				earned.AddComponent<AchievementOnEnable> ().identifier = "ACH_ONE";
				earned.SetActive (true);
			});
			Host.Run (2);
			// The services start two frames after the achievement was earned, yet it must still
			// reach Steam's store.
			Host.Build (() => {
				services.AddComponent<Steam> ().appId = 480;
				var gog = services.AddComponent<GOGGalaxy> ();
				gog.clientId = "id";
				gog.secret = "secret";
			});
			Host.Run (6);
			Assert.Contains ("ACH_ONE", SteamUserStats.StoredAchievements);
			// A later ACHIEVED event must reach both services.
			GlobalEvents.Bus.Fire ("ACHIEVED", this, new AchievedEventArgs ("ACH_TWO"));
			Host.Run (2);
			Assert.Contains ("ACH_TWO", SteamUserStats.StoredAchievements);
			Assert.Contains ("ACH_TWO", GalaxyInstance.Stats ().StoredAchievements);
		} finally {
			// the Steam store would stay the one Storage reads for the tests after this one
			Storage.RemoveService (Steam.Instance);
			Storage.RegisterService (new UnityPlayerPrefsStorage ());
			SteamApps.Subscribed = false;
			// Clears what both services stored, so later tests start with no achievements.
			SteamUserStats.ResetAllStats (true);
			GalaxyInstance.Stats ().ResetStatsAndAchievements ();
		}
	}

	[Fact]
	public void DateLockerQuitsPastItsDateAndLeavesTheGameAloneBefore ()
	{
		// The lock is built inactive and its fields are set before activation, so they are in
		// place when it starts.
		Host.Build (() => {
			var locker = new GameObject ("lock");
			locker.SetActive (false);
			var l = locker.AddComponent<DateLocker> ();
			l.year = 2999;
			l.month = l.day = 1;
			l.activated = true;
			locker.SetActive (true);
		});
		// With a lock date far ahead, two frames pass with no quit request.
		Host.Run (2);
		Assert.False (Host.QuitRequested);
		Host.Build (() => {
			var locker = new GameObject ("lock");
			locker.SetActive (false);
			var l = locker.AddComponent<DateLocker> ();
			l.year = 2000;
			l.month = l.day = 1;
			l.activated = true;
			locker.SetActive (true);
		});
		// With a lock date already past, the quit is requested within a single frame.
		Host.Step ();
		Assert.True (Host.QuitRequested);
	}

	[Fact]
	public void SteamsCloudStorageKeepsABigValueAcrossARestart ()
	{
		SteamApps.Subscribed = true;
		try {
			Steam first = null;
			Host.Build (() => (first = new GameObject ("Steam").AddComponent<Steam> ()).appId = 480);
			Host.Run (2);
			// The value is compared whole at the end, so any loss in the cloud round trip fails
			// the test.
			var big = new string ('x', 20000);
			Storage.SetValue ("save", big);
			// The first Steam is destroyed and unregistered, so the one started later is the only
			// cloud service Storage uses.
			UnityEngine.Object.Destroy (first.gameObject);
			Host.Step ();
			Storage.RemoveService (first);
			// the local copy is gone, as on another machine: only the cloud holds the value
			Storage.RegisterService (new UnityPlayerPrefsStorage ());
			PlayerPrefs.DeleteAll ();
			Host.Build (() => new GameObject ("Steam").AddComponent<Steam> ().appId = 480);
			Host.Run (2);
			Assert.Equal (big, Storage.GetValue ("save"));
		} finally {
			// Steam.Instance here is the second component. Removing it and registering PlayerPrefs
			// again restores the default store.
			Storage.RemoveService (Steam.Instance);
			Storage.RegisterService (new UnityPlayerPrefsStorage ());
			SteamApps.Subscribed = false;
		}
	}

	[Fact]
	public void TheStatsLogIsNamedOnTheDaysClockAndHoldsTheLevelsAndADeath ()
	{
		// a time zone where it is afternoon now, when a 12-hour clock names the file wrongly
		var offset = (15 - DateTime.UtcNow.Hour + 24) % 24;
		// offset is the hours ahead of UTC that make the local hour 15, folded into -9..14. At
		// 20:00 UTC: (15 - 20 + 24) % 24 = 19, which is above 14, so it becomes -5 and TZ becomes
		// Etc/GMT+5 (these names flip the sign), giving 15:00. At 03:00 UTC it gives 12, TZ
		// Etc/GMT-12, again 15:00.
		offset = offset > 14 ? offset - 24 : offset;
		var zone = Environment.GetEnvironmentVariable ("TZ");
		Environment.SetEnvironmentVariable ("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs (offset));
		// Drops cached zone data so that DateTime.Now follows the new TZ.
		TimeZoneInfo.ClearCachedData ();
		try {
			Levels.Register ();
			Host.LoadFirst (1);
			Host.Run (5);
			// The hour is read on the 24-hour clock. At 15:00 a 12-hour clock would give 03, so a
			// file named that way fails the check.
			var hour = DateTime.Now.ToString ("yyyy-MM-dd-HH");
			// The writer is added to the services object the title built and is left running while
			// Level1 loads and ends.
			var writer = GameObject.Find ("_Services").AddComponent<GameplayStatsLogWriter> ();
			LevelManager.SharedInstance.LoadLevel ("Level1");
			Host.Run (400);
			var player = Reference.Player.GetComponent<WightCore> ();
			player.GetHelper<HitpointsHelper> ().ChangeHitpoints (-9, player, HurtType.Punch);
			Host.Run (5);
			LevelManager.SharedInstance.LoadLevel ("Title");
			Host.Run (400);
			// Stops the writer before its file is read.
			writer.enabled = false;
			var file = Assert.Single (Directory.GetFiles (Application.persistentDataPath, "*.log"));
			Assert.StartsWith (Path.GetFileNameWithoutExtension (Environment.GetCommandLineArgs ()[0]) + "-" + hour, Path.GetFileName (file));
			var lines = File.ReadAllLines (file);
			// All three lines must exist and appear in order: the level start, the player's death,
			// then the level's summary with one death.
			var start = Array.FindIndex (lines, l => l.EndsWith (": Level Level1"));
			var death = Array.FindIndex (lines, l => l.EndsWith (": Player died from PUNCH (-9) by Player at (0.0, 1.0, 0.0)"));
			var end = Array.FindIndex (lines, l => l.EndsWith (": Level1 ended with LoadNamed and took 3 seconds with 1 deaths."));
			Assert.True (0 <= start && start < death && death < end, string.Join ("\n", lines));
		} finally {
			Environment.SetEnvironmentVariable ("TZ", zone);
			TimeZoneInfo.ClearCachedData ();
		}
	}

	// The achievement manager with the GOG stand-in signed in, as a scene's services hold them.
	static void Services ()
	{
		// Only GOG is added, so these tests read earned achievements from GalaxyInstance.Stats().
		var services = new GameObject ("_Services");
		services.AddComponent<AchievementManager> ();
		var gog = services.AddComponent<GOGGalaxy> ();
		gog.clientId = "id";
		gog.secret = "secret";
	}

	[Fact]
	public void HardLuckIsEarnedByAPlayersDeathOnlyAfterAnEarthquake ()
	{
		try {
			WightCore player = null;
			Host.Build (() => {
				Services ();
				Levels.CameraRig ();
				// A camera rig and a player are built with the same helpers the levels use.
				player = Levels.Player (Vector3.up).GetComponent<WightCore> ();
				new GameObject ("luck").AddComponent<AchievementHardLuck> ().identifier = "ACH_LUCK";
			});
			Host.Run (6);
			var hitpoints = player.GetHelper<HitpointsHelper> ();
			// This death comes with no earthquake in the scene, so the achievement stays unearned.
			hitpoints.ChangeHitpoints (-9);
			Host.Run (2);
			Assert.DoesNotContain ("ACH_LUCK", GalaxyInstance.Stats ().StoredAchievements);
			// The earthquake is a ShakeCamera object. The next hitpoints loss, made while it
			// exists, earns the achievement.
			Host.Build (() => new GameObject ("Quake").AddComponent<ShakeCamera> ().motionBlur = false);
			Host.Run (2);
			hitpoints.ChangeHitpoints (-1);
			Host.Run (2);
			Assert.Contains ("ACH_LUCK", GalaxyInstance.Stats ().StoredAchievements);
		} finally {
			GalaxyInstance.Stats ().ResetStatsAndAchievements ();
		}
	}

	[Fact]
	public void AHurtAchievementLimitedToALevelIsEarnedOnlyThere ()
	{
		try {
			GameObject target = null;
			// Registers a level named Cave. Its builder adds the services and a target holding two
			// punch achievements, one limited to cave and one to Forest.
			Host.Levels.Add (new KeyValuePair<string, Action> ("Cave", () => {
				Services ();
				target = new GameObject ("target");
				foreach (var level in new[] { "cave", "Forest" }) {
					var hurt = target.AddComponent<AchievementReceiveHurt> ();
					hurt.identifier = "ACH_" + level.ToUpper ();
					hurt.achieveOnHurt = HurtType.Punch;
					hurt.limitToLevel = level;
				}
			}));
			Host.LoadFirst (0);
			Host.Run (6);
			// The first AchievementReceiveHurt acts as the sender, so the target hurts itself with
			// a punch.
			Hurt.Apply (target.GetComponent<AchievementReceiveHurt> (), target, HurtType.Punch);
			Host.Run (2);
			// The limit "cave" matches the level named Cave, so the comparison ignores case. The
			// Forest one is not earned here.
			Assert.Contains ("ACH_CAVE", GalaxyInstance.Stats ().StoredAchievements);
			Assert.DoesNotContain ("ACH_FOREST", GalaxyInstance.Stats ().StoredAchievements);
		} finally {
			GalaxyInstance.Stats ().ResetStatsAndAchievements ();
		}
	}

	/// <summary>
	/// Builds an achievement on its own object, named after its identifier.
	/// </summary>
	static T Achievement<T> (string identifier) where T : Achievement
	{
		var achievement = new GameObject (identifier).AddComponent<T> ();
		achievement.identifier = identifier;
		return achievement;
	}

	/// <summary>
	/// A punkie that floats in place: its rigidbody ignores gravity and its Identity id is Punkie.
	/// </summary>
	static GameObject Punkie (Vector3 position)
	{
		var punkie = new GameObject ("Punkie");
		punkie.transform.position = position;
		punkie.AddComponent<Rigidbody> ().useGravity = false;
		punkie.AddComponent<Identity> ().Id = "Punkie";
		punkie.AddComponent<Punkie> ();
		return punkie;
	}

	[Fact]
	public void EatingAndKillingEarnThePickupTheCatchTheActionTheTargetTheDeathAndTheBeastAchievements ()
	{
		try {
			GameObject player = null, creature = null, punkie = null;
			Host.Build (() => {
				Services ();
				InputBoard ();
				new GameObject ("_WightGlobal").AddComponent<WightGlobal> ();
				var ground = new GameObject ("Ground");
				ground.transform.position = new Vector3 (0, -0.5f, 0);
				ground.AddComponent<BoxCollider> ().size = new Vector3 (200, 1, 10);
				// The punkie at x 4.6 and the creature at x 6.6 sit one unit to either side of the
				// player at x 5.6.
				player = Levels.Player (new Vector3 (5.6f, 1, 0));
				var eat = player.AddComponent<EatAction> ();
				eat.eatOnlyIfNotFull = false;
				// on a channel, as the start gives its actions: one without runs at once and tells no EXECUTE_ACTION
				eat.channels = WightChannelType.Action;
				creature = Levels.Creature (new Vector3 (6.6f, 1, 0), 1);
				var beast = new GameObject ("Beast");
				// ACH_BEASTS lists this child state of the creature as its only beast.
				beast.transform.parent = creature.transform;
				beast.AddComponent<WightState> ().stateName = "beast";
				punkie = Punkie (new Vector3 (4.6f, 1, 0));

				Achievement<AchievementPickupAll> ("ACH_PICKUP").targets = new List<GameObject> { punkie };
				var fly = Achievement<AchievementCatchFly> ("ACH_FLY");
				fly.action = "eat";
				fly.flyFlyingState = "active";
				var sleeper = Achievement<AchievementCatchFly> ("ACH_SLEEPER");
				sleeper.action = "eat";
				sleeper.flyFlyingState = "sleeping";
				var punch = Achievement<AchievementWightAction> ("ACH_PUNCH");
				punch.action = "punch";
				punch.wightRelation = "Player";
				Achievement<AchievementTargetDestroyed> ("ACH_TARGET").target = creature;
				var death = Achievement<AchievementDeathCause> ("ACH_DEATH");
				death.avoidDeath = false;
				death.deathHurt = HurtType.Punch;
				death.hurtSenderRelation = "Player";
				Achievement<AchievementDefeatAllBeasts> ("ACH_BEASTS").allBeasts = new[] { beast };
			});
			Host.Run (6);
			// stored is read once and checked again after each step, so these checks rely on it
			// showing achievements stored later.
			var stored = GalaxyInstance.Stats ().StoredAchievements;
			var core = player.GetComponent<WightCore> ();
			// a punkie eaten: the last of the pickups, and not a wight, so no fly
			core.ExecuteAction ("eat", punkie);
			Host.Run (30);
			Assert.True (punkie == null);
			Assert.Contains ("ACH_PICKUP", stored);
			Assert.DoesNotContain ("ACH_FLY", stored);
			// the creature eaten: a wight in its flying state, and not in the sleeping one
			core.ExecuteAction ("eat", creature);
			Host.Run (30);
			Assert.Contains ("ACH_FLY", stored);
			Assert.DoesNotContain ("ACH_SLEEPER", stored);
			Assert.DoesNotContain ("ACH_PUNCH", stored);
			// the creature punched to death
			core.ExecuteAction ("punch");
			Host.Run (60);
			Assert.True (creature == null);
			Assert.Subset (stored, new HashSet<string> { "ACH_PUNCH", "ACH_TARGET", "ACH_DEATH", "ACH_BEASTS" });
		} finally {
			GalaxyInstance.Stats ().ResetStatsAndAchievements ();
		}
	}

	[Fact]
	public void LeavingALevelWithPunkiesUneatenAndNoDeathEarnsThoseAchievements ()
	{
		try {
			Levels.Register ();
			Host.LoadFirst (1);
			Host.Run (5);
			// GOG is added to the title's services object, so it is present through Level1 and the
			// level after it.
			var gog = GameObject.Find ("_Services").AddComponent<GOGGalaxy> ();
			gog.clientId = "id";
			gog.secret = "secret";
			LevelManager.SharedInstance.LoadLevel ("Level1");
			Host.Run (400);
			// The punkie, the punkie achievement and two death-cause achievements, one per wight
			// relation, are built into the running Level1.
			Host.Build (() => {
				Punkie (new Vector3 (3, 3, 0));
				Achievement<AchievementPunkies> ("ACH_PUNKIES").punkiePrefab = Host.Prefab (Punkie (Vector3.zero));
				foreach (var wight in new[] { "Player", "NPC" }) {
					var death = Achievement<AchievementDeathCause> ("ACH_ALIVE_" + wight);
					death.deathHurt = HurtType.Punch;
					death.wightRelation = wight;
				}
			});
			Host.Run (2);
			var creature = GameObject.Find ("Creature").GetComponent<WightCore> ();
			// The player punches the creature to death, so the NPC's death-cause achievement must
			// not be earned.
			creature.GetHelper<HitpointsHelper> ().ChangeHitpoints (-9, Reference.Player.GetComponent<WightCore> (), HurtType.Punch);
			Host.Run (2);
			var stored = GalaxyInstance.Stats ().StoredAchievements;
			Assert.DoesNotContain ("ACH_PUNKIES", stored);
			Assert.DoesNotContain ("ACH_ALIVE_Player", stored);
			// None of these achievements is stored while the level runs. Leaving it with the
			// punkie uneaten and the player alive earns both.
			LevelManager.SharedInstance.LoadNextLevel ();
			Host.Run (5);
			Assert.Contains ("ACH_PUNKIES", stored);
			Assert.Contains ("ACH_ALIVE_Player", stored);
			Assert.DoesNotContain ("ACH_ALIVE_NPC", stored);
		} finally {
			GalaxyInstance.Stats ().ResetStatsAndAchievements ();
		}
	}
}
