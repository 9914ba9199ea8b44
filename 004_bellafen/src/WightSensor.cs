/// <summary>
/// Base class for wight helpers that take physics events and attempt to
/// produce ways to respond to or evaluate the results.
/// </summary>
public class WightSensor : WightComponent {
}
