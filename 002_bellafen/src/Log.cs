using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Static logging facade. Messages go to every registered ILogConsumer; the Unity console consumer
/// is registered by default.
/// </summary>
public class Log {

	/// <summary>
	/// Ordered by severity; consumers compare levels numerically.
	/// </summary>
	public enum Level {
		Debug,
		Info,
		Warn,
		Error,
		Fatal
	}

	public static bool disableStackTrace = false;

	protected static HashSet<ILogConsumer> consumers;

	/// <summary>
	/// The static constructor runs before any member is used, so consumers is never null after it.
	/// </summary>
	static Log () {
		RegisterConsumer(new OutputToUnityLog());
	}
	
	/// <summary>
	/// The HashSet ignores a consumer that is already registered.
	/// </summary>
	public static void RegisterConsumer (ILogConsumer consumer) {
		if (consumers == null) {
			consumers = new HashSet<ILogConsumer>();
		}
		consumers.Add(consumer);
	}

	/// <summary>
	/// Returns the first consumer of the type, in HashSet order, which is unspecified; returns null
	/// when none matches.
	/// </summary>
	public static TConsumer GetConsumer<TConsumer> () where TConsumer : ILogConsumer {
		foreach (var consumer in consumers) {
			if (consumer is TConsumer) {
				return (TConsumer) consumer;
			}
		}
		return default(TConsumer);
	}

	public static void RemoveConsumer (ILogConsumer consumer) {
		if (consumers == null) {
			return;
		}
		consumers.Remove(consumer);
	}

	public static void RemoveConsumer<TConsumer> () where TConsumer : ILogConsumer {
		// Iterates over a copy, because removing from the set while enumerating it would throw.
		foreach (var consumer in consumers.ToArray()) {
			if (consumer is TConsumer) {
				consumers.Remove(consumer);
			}
		}
	}

	#region Debug
	/// <summary>
	/// Log a debug message.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="parameters">Parameters.</param>
	[Conditional("OPTION_LogDebug")]
	[Conditional("UNITY_EDITOR")]
	public static void Debug ( object message, params object[] parameters ) {
		Write(Level.Debug, null, message, 0, parameters);
	}

	/// <summary>
	/// Log a debug message with a target object prefix.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="message">Message.</param>
	/// <param name="parameters">Parameters.</param>
	[Conditional("OPTION_LogDebug")]
	[Conditional("UNITY_EDITOR")]
	public static void Debug ( object target, string message, params object[] parameters ) {
		Write(Level.Debug, target, message, 0, parameters);
	}
	#endregion Debug

	#region Info
	/// <summary>
	/// Log an info message.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="parameters">Parameters.</param>
	[Conditional("Option_LogInfo")]
	[Conditional("UNITY_EDITOR")]
	[Conditional("OPTION_LogDebug")]
	public static void Info ( object message, params object[] parameters ) {
		Write(Level.Info, null, message, 0, parameters);
	}

	/// <summary>
	/// Log an info message with a target object prefix.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="message">Message.</param>
	/// <param name="parameters">Parameters.</param>
	[Conditional("Option_LogInfo")]
	[Conditional("UNITY_EDITOR")]
	[Conditional("OPTION_LogDebug")]
	public static void Info ( object target, string message, params object[] parameters ) {
		Write(Level.Info, target, message, 0, parameters);
	}
	#endregion Info

	#region Warn
	/// <summary>
	/// Log an warning message.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="parameters">Parameters.</param>
	[Conditional("UNITY_EDITOR")]
	[Conditional("Option_LogWarn")]
	[Conditional("OPTION_LogDebug")]
	[Conditional("Option_LogInfo")]
	public static void Warn ( object message, params object[] parameters ) {
		Write(Level.Warn, null, message, 0, parameters);
	}

	/// <summary>
	/// Log a warning message with a target object prefix.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="message">Message.</param>
	/// <param name="parameters">Parameters.</param>
	[Conditional("Option_LogInfo")]
	[Conditional("Option_LogWarn")]
	[Conditional("OPTION_LogDebug")]
	[Conditional("UNITY_EDITOR")]
	public static void Warn ( object target, string message, params object[] parameters ) {
		Write(Level.Warn, target, message, 0, parameters);
	}
	#endregion Warn

	#region Error
	/// <summary>
	/// Log an error message.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="parameters">Parameters.</param>
	[Conditional("Option_LogWarn")]
	[Conditional("Option_LogError")]
	[Conditional("UNITY_EDITOR")]
	[Conditional("OPTION_LogDebug")]
	[Conditional("Option_LogInfo")]
	public static void Error ( object message, params object[] parameters ) {
		Write(Level.Error, null, message, 0, parameters);
	}

	/// <summary>
	/// Log an error message with a target object prefix.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="message">Message.</param>
	/// <param name="parameters">Parameters.</param>
	[Conditional("UNITY_EDITOR")]
	[Conditional("Option_LogError")]
	[Conditional("Option_LogWarn")]
	[Conditional("OPTION_LogDebug")]
	[Conditional("Option_LogInfo")]
	public static void Error ( object target, string message, params object[] parameters ) {
		Write(Level.Error, target, message, 0, parameters);
	}
	#endregion Error

	#region Fatal
	/// <summary>
	/// Log a fatal message.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="parameters">Parameters.</param>
	[Conditional("Option_LogError")]
	[Conditional("Option_LogFatal")]
	[Conditional("UNITY_EDITOR")]
	[Conditional("Option_LogWarn")]
	[Conditional("Option_LogInfo")]
	[Conditional("OPTION_LogDebug")]
	public static void Fatal ( object message, params object[] parameters ) {
		Write(Level.Fatal, null, message, 0, parameters);
	}

	/// <summary>
	/// Log a fatal message with a target object prefix.
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="message">Message.</param>
	/// <param name="parameters">Parameters.</param>
	[Conditional("Option_LogWarn")]
	[Conditional("Option_LogError")]
	[Conditional("Option_LogFatal")]
	[Conditional("UNITY_EDITOR")]
	[Conditional("OPTION_LogDebug")]
	[Conditional("Option_LogInfo")]
	public static void Fatal ( object target, string message, params object[] parameters ) {
		Write(Level.Fatal, target, message, 0, parameters);
	}
	#endregion Fatal

	#region Custom
	/// <summary>
	/// Log a custom log level message.
	/// </summary>
	/// <param name="level">Log level.</param>
	/// <param name="target">Target.</param>
	/// <param name="message">Message.</param>
	[Conditional("UNITY_EDITOR")]
	[Conditional("OPTION_LogDebug")]
	public static void Custom (Level level, object target, object message, int skipFrames) {
		Write(level, target, message, skipFrames, null);
	}

	/// <summary>
	/// Log a custom log level message with message parameters.
	/// </summary>
	/// <param name="level">Log level.</param>
	/// <param name="target">Target.</param>
	/// <param name="message">Message.</param>
	/// <param name="parameters">Parameters.</param>
	[Conditional("UNITY_EDITOR")]
	[Conditional("OPTION_LogDebug")]
	public static void Custom (Level level, object target, string message, int skipFrames, params object[] parameters) {
		Write(level, target, message, skipFrames, parameters);
	}
	#endregion Custom

	/// <summary>
	/// Formats the message with its parameters, prefixed with the target when there is one, and
	/// hands it to every enabled consumer whose LogLevel the level reaches. skipFrames counts the
	/// caller's frames to leave out of the stack trace, beyond Log's own two.
	/// </summary>
	private static void Write (Level level, object target, object message, int skipFrames, object[] parameters) {
		LogEvent logEvent = null;
		foreach (var consumer in consumers) {
			if (!consumer.ConsumerEnabled || level < consumer.LogLevel) {
				continue;
			}
			if (logEvent == null) {
				var text = System.Convert.ToString(message);
				if (parameters != null && parameters.Length > 0) {
					text = string.Format(text, parameters);
				}
				logEvent = new LogEvent();
				logEvent.level = level;
				logEvent.time = UnityEngine.Time.time;
				if (target != null) {
					text = target + ": " + text;
					logEvent.instanceType = target.GetType().Name;
					logEvent.tostring = target.ToString();
					logEvent.hashCode = target.GetHashCode();
				}
				logEvent.message = text;
			}
			if (consumer.CollectStackTrace && !disableStackTrace && logEvent.frames == null) {
				logEvent.frames = Frames(skipFrames + 2);
			}
			consumer.ConsumeEvent(logEvent);
		}
	}

	private static LogEventStackFrame[] Frames (int skipFrames) {
		var frames = new StackTrace(skipFrames + 1, true).GetFrames() ?? new StackFrame[0];
		return frames.Select(frame => new LogEventStackFrame {
			file			= frame.GetFileName(),
			line			= frame.GetFileLineNumber(),
			declaringType	= frame.GetMethod() != null && frame.GetMethod().DeclaringType != null ? frame.GetMethod().DeclaringType.FullName : null,
			method			= frame.GetMethod() != null ? frame.GetMethod().Name : null
		}).ToArray();
	}

}
