/// <summary>
/// The punch configuration that CombinedPunchActions with useDefaultConfig take from their core.
/// </summary>
public class DefaultPunchConfig : WightConfig {
	public CombinedPunchAction.PunchConfiguration config;
}
