/// <summary>
/// Marks a config that a core keeps by its type (see WightCore.RegisterConfig).
/// </summary>
public interface IWightConfig {
}
