
/// <summary>
/// The body of a tack; TackWakeUpNow finds it by name and sends it WakeUpNow and Jump, which
/// it has as a Prisoner.
/// </summary>
public class TackBody : Prisoner {}
