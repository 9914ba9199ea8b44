/*
 * Sends log events to the Unity console by level: Debug and below as plain logs, up to Warn as
 * warnings, and anything higher as an exception that is thrown and caught first so it carries a
 * stack trace.
 */
using UnityEngine;
using System;
using UnityEngine.CrashLog;

public class OutputErrorsAsException : OutputToUnityLog
{
	protected override void Output(LogEvent logEvent)
	{
		string message = string.Format("[{0}] {1}", logEvent.level, logEvent.message);
		
		if (logEvent.level <= Log.Level.Debug)
		{
			Debug.Log(message);
		}
		else if (logEvent.level <= Log.Level.Warn)
		{
			Debug.LogWarning(message);
		}
		else
		{
			Exception ex;
			try
			{
				throw new Exception(message);
			}
			catch (Exception e)
			{
				ex = e;
			}
			
			Debug.LogException(ex);
		}
	}
}
