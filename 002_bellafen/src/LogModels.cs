/*
 * Data that Log's Write fills once per message and hands to every consumer: text, level, target
 * type, string and hash, time, and stack frames when they were collected.
 */
using System;

[Serializable]
public class LogEvent {
	public string				message;
	public Log.Level			level;
	public string				instanceType;
	public string				tostring;
	public int					hashCode;
	public float				time;
	public LogEventStackFrame[]	frames;

	public bool HasFrames {
		get {
			return frames != null && frames.Length > 0;
		}
	}
}
[Serializable]
public class LogEventStackFrame {
	public string				file;
	public int					line;
	public string				declaringType;
	public string				method;
}
