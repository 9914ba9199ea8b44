/// <summary>
/// A component of a wight that reacts to its events and sensors and calls actions by name.
/// </summary>
public class WightBehavior : WightComponent {
}
