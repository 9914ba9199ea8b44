// Stand-in for the Unity engine: Application, with the levels, paths and log callbacks that the
// Host keeps.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		LinuxPlayer = 13
	}

	public static class Application
	{
		public delegate void LogCallback (string condition, string stackTrace, LogType type);

		static LogCallback registered;

		public static event LogCallback logMessageReceived;

		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static int levelCount { get { return Host.Levels.Count; } }
		public static bool isLoadingLevel { get { return Host.IsLoadingLevel; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// This is always LinuxPlayer, whatever machine runs it, where Unity reports the real
		/// platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static string dataPath { get { return Path.Combine (Host.DataFolder, "Game_Data"); } }

		public static string persistentDataPath {
			get {
				var path = Path.Combine (Host.DataFolder, "persistent");
				Directory.CreateDirectory (path);
				return path;
			}
		}

		internal static void Reset ()
		{
			loadedLevel = 0;
			loadedLevelName = "";
			registered = null;
			logMessageReceived = null;
		}

		public static void RegisterLogCallback (LogCallback handler) { registered = handler; }

		internal static void Write (string message, string stackTrace, LogType type)
		{
			Console.WriteLine ((type == LogType.Log ? "" : type + ": ") + message);
			if (registered != null)
				registered (message, stackTrace, type);
			if (logMessageReceived != null)
				logMessageReceived (message, stackTrace, type);
		}

		public static void LoadLevel (int index) { Host.RequestLevel (index); }

		public static void LoadLevel (string name) { Host.RequestLevel (Host.LevelIndex (name)); }

		public static AsyncOperation LoadLevelAsync (int index) { return Host.RequestLevel (index); }

		public static AsyncOperation LoadLevelAsync (string name) { return Host.RequestLevel (Host.LevelIndex (name)); }

		public static void Quit () { Host.QuitRequested = true; }

		public static void CaptureScreenshot (string filename, int superSize = 1)
		{
			// This encodes a newly made texture of the screen's size, not the rendered frame that
			// Unity writes.
			var png = new Texture2D (Screen.width * Math.Max (superSize, 1), Screen.height * Math.Max (superSize, 1)).EncodeToPNG ();
			File.WriteAllBytes (filename, png);
		}
	}
}
