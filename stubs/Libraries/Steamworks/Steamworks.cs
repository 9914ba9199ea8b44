// Plain stand-in for the Steam client library (Steamworks.NET, namespace Steamworks): Steam is a
// sign-in and online service that these machines lack. Written from the game's calls (004 Steam),
// only the members called. Ownership is a licence check and stays in force: SteamApps.BIsSubscribed
// answers false unless a test's own call sets SteamApps.Subscribed. The rest works plainly: the
// signed-in user's stats and achievements are kept here, callbacks are delivered by RunCallbacks,
// and remote storage files are kept in a folder under the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Steamworks
{
	public static class Packsize
	{
		public static bool Test ()
		{
			return true;
		}
	}

	public static class DllCheck
	{
		public static bool Test ()
		{
			return true;
		}
	}

	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t (uint value)
		{
			m_AppId = value;
		}
	}

	public struct CGameID
	{
		public ulong m_GameID;

		public CGameID (AppId_t nAppID)
		{
			m_GameID = nAppID.m_AppId;
		}

		public static explicit operator ulong (CGameID that)
		{
			return that.m_GameID;
		}
	}

	public enum EResult
	{
		k_EResultOK = 1,
	}

	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	public delegate void SteamAPIWarningMessageHook_t (int nSeverity, StringBuilder pchDebugText);

	public static class SteamAPI
	{
		internal static bool Initialized;
		internal static AppId_t AppId;
		internal static readonly List<Action> Pending = new List<Action> ();

		/// The game runs as it was launched: there is no Steam client to relaunch it through.
		public static bool RestartAppIfNecessary (AppId_t unOwnAppID)
		{
			AppId = unOwnAppID;
			return false;
		}

		public static bool Init ()
		{
			Initialized = true;
			return true;
		}

		/// Delivers the callbacks that calls since the last run have raised.
		public static void RunCallbacks ()
		{
			var due = Pending.ToArray ();
			Pending.Clear ();
			foreach (var deliver in due)
				deliver ();
		}

		public static void Shutdown ()
		{
			Initialized = false;
			Pending.Clear ();
		}
	}

	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate (T param);

		static readonly List<Callback<T>> registered = new List<Callback<T>> ();
		readonly DispatchDelegate func;

		Callback (DispatchDelegate func)
		{
			this.func = func;
		}

		public static Callback<T> Create (DispatchDelegate func)
		{
			var callback = new Callback<T> (func);
			registered.Add (callback);
			return callback;
		}

		/// Queues a result for every callback of this type; RunCallbacks delivers it.
		internal static void Post (T param)
		{
			SteamAPI.Pending.Add (() => {
				foreach (var callback in registered.ToArray ())
					callback.func (param);
			});
		}
	}

	public static class SteamApps
	{
		/// Whether the signed-in user owns the game. Only a test sets it; nothing else does.
		public static bool Subscribed { get; set; }

		/// Steam's API language name of the game, as the user chose it in the client.
		public static string GameLanguage { get; set; } = "english";

		public static bool BIsSubscribed ()
		{
			return SteamAPI.Initialized && Subscribed;
		}

		public static string GetCurrentGameLanguage ()
		{
			return GameLanguage;
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID ()
		{
			return SteamAPI.AppId;
		}
	}

	public static class SteamClient
	{
		public static SteamAPIWarningMessageHook_t WarningMessageHook { get; private set; }

		public static void SetWarningMessageHook (SteamAPIWarningMessageHook_t function)
		{
			WarningMessageHook = function;
		}
	}

	public static class SteamUser
	{
		public static bool BLoggedOn ()
		{
			return SteamAPI.Initialized;
		}
	}

	public static class SteamUserStats
	{
		/// Achievements set on this machine, and those sent to Steam by the last StoreStats.
		public static readonly HashSet<string> Achievements = new HashSet<string> ();
		public static readonly HashSet<string> StoredAchievements = new HashSet<string> ();

		public static bool RequestCurrentStats ()
		{
			if (!SteamUser.BLoggedOn ())
				return false;
			Callback<UserStatsReceived_t>.Post (new UserStatsReceived_t {
				m_nGameID = (ulong)new CGameID (SteamUtils.GetAppID ()),
				m_eResult = EResult.k_EResultOK
			});
			return true;
		}

		public static bool SetAchievement (string pchName)
		{
			if (!SteamAPI.Initialized)
				return false;
			Achievements.Add (pchName);
			return true;
		}

		public static bool StoreStats ()
		{
			if (!SteamAPI.Initialized)
				return false;
			StoredAchievements.Clear ();
			StoredAchievements.UnionWith (Achievements);
			return true;
		}

		public static bool ResetAllStats (bool bAchievementsToo)
		{
			if (!SteamAPI.Initialized)
				return false;
			if (bAchievementsToo)
				Achievements.Clear ();
			return true;
		}
	}

	public static class SteamRemoteStorage
	{
		static string Folder { get { return Path.Combine (UnityEngine.Host.DataFolder, "steam_remote"); } }

		public static int GetFileSize (string pchFile)
		{
			var path = Path.Combine (Folder, pchFile);
			return File.Exists (path) ? (int)new FileInfo (path).Length : 0;
		}

		/// Reads at most cubDataToRead bytes of the file; answers the count read, 0 without a file.
		public static int FileRead (string pchFile, byte[] pvData, int cubDataToRead)
		{
			var path = Path.Combine (Folder, pchFile);
			if (!File.Exists (path))
				return 0;
			using (var stream = File.OpenRead (path)) {
				int total = 0, read;
				while (total < cubDataToRead && (read = stream.Read (pvData, total, cubDataToRead - total)) > 0)
					total += read;
				return total;
			}
		}

		public static bool FileWrite (string pchFile, byte[] pvData, int cubData)
		{
			Directory.CreateDirectory (Folder);
			using (var stream = File.Create (Path.Combine (Folder, pchFile)))
				stream.Write (pvData, 0, cubData);
			return true;
		}
	}
}
