// Stand-in for Unity's cloud crash reporting (UnityEngine.CrashLog), which is not reached here:
// CrashReporting keeps what it is given, the project it was started for and the logs sent to it.
using System.Collections.Generic;

namespace UnityEngine.CrashLog
{
	public static class CrashReporting
	{
		public static readonly List<string> Logs = new List<string> ();

		public static string CloudProjectId { get; private set; }
		public static string AppVersion { get; private set; }
		public static string UserMetadata { get; private set; }

		public static void Init (string cloudProjectId, string appVersion, string userMetadata)
		{
			CloudProjectId = cloudProjectId;
			AppVersion = appVersion;
			UserMetadata = userMetadata;
		}

		// An Application.LogCallback; the game binds it by reflection.
		static void Log (string condition, string stackTrace, LogType type)
		{
			if (CloudProjectId != null)
				Logs.Add (type + ": " + condition);
		}
	}
}
