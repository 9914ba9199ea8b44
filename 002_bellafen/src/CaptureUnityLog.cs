/*
 * Routes Unity's own log messages into Log, mapping each LogType to a Log.Level. The fixed target
 * "Debug.Log" matches OutputToUnityLog's default IgnoreToString, so these events are not echoed
 * back into the console.
 */
using System;
using UnityEngine;


public class CaptureUnityLog {
	public const string UNITY_LOGGER_NAME = "Debug.Log";

	public static void InterceptDebugLog (bool enable = true) {
		if (enable) {
			SharedLogCallback.LogCallback += UnityLogCallback;
		}
		else {
			SharedLogCallback.LogCallback -= UnityLogCallback;
		}
	}

	private static void UnityLogCallback ( string message, string trace, LogType type ) {
		var level	= Log.Level.Error;
		int skip	= 4;
		string str	= "{0}";
		if (type == LogType.Log) {
			level = Log.Level.Info;
		}
		else if (type == LogType.Warning) {
			level = Log.Level.Warn;
		}
		else if (type == LogType.Error) {
			level = Log.Level.Error;
		}
		else if (type == LogType.Assert) {
			level = Log.Level.Fatal;
		}
		else if (type == LogType.Exception) {
			level	= Log.Level.Fatal;
			// Only exceptions get Unity's trace appended; the other types format with {0} alone,
			// which drops the trace.
			str		= "{0}\n{1}";
			skip	= 1;
		}
		Log.Custom(level, UNITY_LOGGER_NAME, str, skip, message, trace);
	}

}
