/*
 * Default Log consumer, registered by Log's static constructor, that writes events at Warn or
 * above to the Unity console with a "[Level] " prefix. Events whose target string appears in
 * IgnoreToString are skipped.
 */
using System;
using UnityEngine;

public class OutputToUnityLog : ILogConsumer {

	public OutputToUnityLog () {
		ConsumerEnabled		= true;
		LogLevel			= Log.Level.Warn;
		CollectStackTrace	= true;
		IgnoreToString		= new[] { "Debug.Log" };
	}

	public bool ConsumerEnabled { get; set; }
	public Log.Level LogLevel { get; set; }
	public bool CollectStackTrace { get; set; }
	public string[] IgnoreToString { get; set; }

	public void ConsumeEvent ( LogEvent logEvent ) {
		if (Array.IndexOf(IgnoreToString, logEvent.tostring) >= 0) { return; }
		Output(logEvent);
	}

	protected virtual void Output (LogEvent logEvent) {
		var message = String.Format("[{0}] {1}", logEvent.level, logEvent.message);
		// Debug and Info go to Debug.Log, Warn to LogWarning, and Error and Fatal to LogError.
		if (logEvent.level <= Log.Level.Info) {
			UnityEngine.Debug.Log(message);
		}
		else if (logEvent.level <= Log.Level.Warn) {
			UnityEngine.Debug.LogWarning(message);
		}
		else {
			UnityEngine.Debug.LogError(message);
		}
	}
	
}
