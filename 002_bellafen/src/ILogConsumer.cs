/// <summary>
/// Receives the events of Log. Log hands an event only to an enabled consumer whose LogLevel is
/// at or below the event's level, and collects stack frames only for consumers that ask for them.
/// </summary>
public interface ILogConsumer {

	bool ConsumerEnabled { get; set; }
	Log.Level LogLevel { get; set; }
	bool CollectStackTrace { get; set; }

	void ConsumeEvent ( LogEvent logEvent );

}
