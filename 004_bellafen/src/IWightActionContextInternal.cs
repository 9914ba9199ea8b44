/// <summary>
/// Hooks that tell a context when execution starts, when finishing starts, and when execution stops
/// and whether it succeeded.
/// </summary>
public interface IWightActionContextInternal {
	void ExecutionStarted();
	void FinishingStarted();
	void ExecutionStopped(bool successful);
}
