// Plain stand-in for the GOG Galaxy SDK (namespace Galaxy.Api): GOG Galaxy is a sign-in and online
// service that these machines lack. Written from the game's calls (004 GOGGalaxy), only the members
// called. Init takes any non-empty client id and secret; sign-in, the stats request and the store
// answer the registered listeners through ProcessData, and the user's achievements are kept here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galaxy.Api
{
	public class GalaxyID
	{
		public readonly ulong Id;

		public GalaxyID (ulong id)
		{
			Id = id;
		}
	}

	/// The error of the last call; GetError answers null when it succeeded.
	public class IError : IDisposable
	{
		public readonly string Message;

		public IError (string message)
		{
			Message = message;
		}

		public void Dispose ()
		{
		}
	}

	/// What the listener bases share: Register adds the listener to those ProcessData answers.
	public abstract class GalaxyListener : IDisposable
	{
		public void Register ()
		{
			if (!GalaxyInstance.Listeners.Contains (this))
				GalaxyInstance.Listeners.Add (this);
		}

		public void Unregister ()
		{
			GalaxyInstance.Listeners.Remove (this);
		}

		public virtual void Dispose ()
		{
		}
	}

	public abstract class IAuthListener : GalaxyListener
	{
		public enum FailureReason
		{
			FAILURE_REASON_UNDEFINED,
			FAILURE_REASON_GALAXY_NOT_INITIALIZED,
		}

		public abstract void OnAuthSuccess ();
		public abstract void OnAuthFailure (FailureReason reason);
		public abstract void OnAuthLost ();
	}

	public abstract class IUserStatsAndAchievementsRetrieveListener : GalaxyListener
	{
		public enum FailureReason
		{
			FAILURE_REASON_UNDEFINED,
			FAILURE_REASON_CONNECTION_FAILURE,
		}

		public abstract void OnUserStatsAndAchievementsRetrieveSuccess (GalaxyID userID);
		public abstract void OnUserStatsAndAchievementsRetrieveFailure (GalaxyID userID, FailureReason failureReason);
	}

	public abstract class IStatsAndAchievementsStoreListener : GalaxyListener
	{
		public enum FailureReason
		{
			FAILURE_REASON_UNDEFINED,
			FAILURE_REASON_CONNECTION_FAILURE,
		}

		public abstract void OnUserStatsAndAchievementsStoreSuccess ();
		public abstract void OnUserStatsAndAchievementsStoreFailure (FailureReason failureReason);
	}

	public class IUser
	{
		internal bool loggedOn;

		/// Signs the user in; the answer reaches the IAuthListeners in ProcessData.
		public void SignIn ()
		{
			if (!GalaxyInstance.Check ("IUser.SignIn"))
				return;
			GalaxyInstance.Post<IAuthListener> (l => l.OnAuthSuccess (), () => loggedOn = true);
		}

		public bool IsLoggedOn ()
		{
			return GalaxyInstance.Check ("IUser.IsLoggedOn") && loggedOn;
		}
	}

	public class IStats
	{
		/// The user's achievements as set here, and as sent by the last store.
		public readonly HashSet<string> Achievements = new HashSet<string> ();
		public readonly HashSet<string> StoredAchievements = new HashSet<string> ();

		public void RequestUserStatsAndAchievements ()
		{
			if (!GalaxyInstance.Check ("IStats.RequestUserStatsAndAchievements"))
				return;
			var user = GalaxyInstance.User ();
			GalaxyInstance.Post<IUserStatsAndAchievementsRetrieveListener> (l => {
				if (user.loggedOn)
					l.OnUserStatsAndAchievementsRetrieveSuccess (GalaxyInstance.UserID);
				else
					l.OnUserStatsAndAchievementsRetrieveFailure (GalaxyInstance.UserID, IUserStatsAndAchievementsRetrieveListener.FailureReason.FAILURE_REASON_UNDEFINED);
			});
		}

		public void SetAchievement (string name)
		{
			if (GalaxyInstance.Check ("IStats.SetAchievement"))
				Achievements.Add (name);
		}

		public void StoreStatsAndAchievements ()
		{
			if (!GalaxyInstance.Check ("IStats.StoreStatsAndAchievements"))
				return;
			StoredAchievements.Clear ();
			StoredAchievements.UnionWith (Achievements);
			GalaxyInstance.Post<IStatsAndAchievementsStoreListener> (l => l.OnUserStatsAndAchievementsStoreSuccess ());
		}

		public void ResetStatsAndAchievements ()
		{
			if (GalaxyInstance.Check ("IStats.ResetStatsAndAchievements"))
				Achievements.Clear ();
		}
	}

	public static class GalaxyInstance
	{
		internal static readonly List<GalaxyListener> Listeners = new List<GalaxyListener> ();
		internal static readonly GalaxyID UserID = new GalaxyID (1);
		static readonly List<Action> pending = new List<Action> ();
		static bool initialized;
		static IError error;
		static readonly IUser user = new IUser ();
		static readonly IStats stats = new IStats ();

		public static void Init (string clientID, string clientSecret, bool throwExceptions)
		{
			initialized = !string.IsNullOrEmpty (clientID) && !string.IsNullOrEmpty (clientSecret);
			error = initialized ? null : new IError ("IGalaxy.Init: no client id or secret");
		}

		/// The error of the last call, or null.
		public static IError GetError ()
		{
			return error;
		}

		public static IUser User ()
		{
			return user;
		}

		public static IStats Stats ()
		{
			return stats;
		}

		/// Delivers the answers to the calls made since the last ProcessData.
		public static void ProcessData ()
		{
			if (!Check ("IGalaxy.ProcessData"))
				return;
			var due = pending.ToArray ();
			pending.Clear ();
			foreach (var deliver in due)
				deliver ();
		}

		public static void Shutdown ()
		{
			initialized = false;
			pending.Clear ();
			user.loggedOn = false;
		}

		internal static bool Check (string call)
		{
			error = initialized ? null : new IError (call + ": Galaxy is not initialized");
			return initialized;
		}

		/// Queues an answer for every listener of type T, after first, for ProcessData to deliver.
		internal static void Post<T> (Action<T> answer, Action first = null) where T : GalaxyListener
		{
			pending.Add (() => {
				if (first != null)
					first ();
				foreach (var listener in Listeners.OfType<T> ().ToArray ())
					answer (listener);
			});
		}
	}
}
