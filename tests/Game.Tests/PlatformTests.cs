using Galaxy.Api;
using Steamworks;
using UnityEngine;
using Xunit;

public class PlatformTests : HostFixture
{
	[Fact]
	public void SteamQuitsWhenTheGameIsNotOwnedAndStaysOffWithoutTheCheck ()
	{
		Host.Build (() => {
			var owned = new GameObject ("Steam").AddComponent<Steam> ();
			owned.appId = 480;
			owned.checkSubscription = true;
		});
		Host.Run (2);
		Assert.True (Host.QuitRequested);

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
		SteamApps.Subscribed = true;
		try {
			GameObject services = null;
			Host.Build (() => {
				services = new GameObject ("_Services");
				services.AddComponent<AchievementManager> ();
				var earned = new GameObject ("earned");
				earned.SetActive (false);
				earned.AddComponent<AchievementOnEnable> ().identifier = "ACH_ONE";
				earned.SetActive (true);
			});
			Host.Run (2);
			Host.Build (() => {
				services.AddComponent<Steam> ().appId = 480;
				var gog = services.AddComponent<GOGGalaxy> ();
				gog.clientId = "id";
				gog.secret = "secret";
			});
			Host.Run (6);
			Assert.Contains ("ACH_ONE", SteamUserStats.StoredAchievements);
			GlobalEvents.Bus.Fire ("ACHIEVED", this, new AchievedEventArgs ("ACH_TWO"));
			Host.Run (2);
			Assert.Contains ("ACH_TWO", SteamUserStats.StoredAchievements);
			Assert.Contains ("ACH_TWO", GalaxyInstance.Stats ().StoredAchievements);
		} finally {
			// the Steam store would stay the one Storage reads for the tests after this one
			Storage.RemoveService (Steam.Instance);
			Storage.RegisterService (new UnityPlayerPrefsStorage ());
			SteamApps.Subscribed = false;
			SteamUserStats.ResetAllStats (true);
			GalaxyInstance.Stats ().ResetStatsAndAchievements ();
		}
	}

	[Fact]
	public void DateLockerQuitsPastItsDateAndLeavesTheGameAloneBefore ()
	{
		Host.Build (() => {
			var locker = new GameObject ("lock");
			locker.SetActive (false);
			var l = locker.AddComponent<DateLocker> ();
			l.year = 2999;
			l.month = l.day = 1;
			l.activated = true;
			locker.SetActive (true);
		});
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
		Host.Step ();
		Assert.True (Host.QuitRequested);
	}
}
