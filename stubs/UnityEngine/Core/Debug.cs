// Stand-in for the Unity engine: Debug, writing to the console and to the log callbacks.
using System;

namespace UnityEngine
{
	/// <summary>
	/// DrawLine and Break are empty here; Unity draws a Scene-view line and pauses the Editor.
	/// </summary>
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		public static void Log (object message) { Application.Write (Convert.ToString (message), "", LogType.Log); }
		public static void LogWarning (object message) { Application.Write (Convert.ToString (message), "", LogType.Warning); }
		public static void LogError (object message) { Application.Write (Convert.ToString (message), "", LogType.Error); }

		public static void LogException (Exception exception)
		{
			Application.Write (exception.GetType ().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		public static void DrawLine (Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }

		public static void Break () { }
	}
}
