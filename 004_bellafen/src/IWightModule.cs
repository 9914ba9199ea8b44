/// <summary>
/// Action provider that also queues components for setup and registers or removes actions.
/// </summary>
public interface IWightModule : IWightActionProvider {
	void EnqueueForSetup(IWightComponent comp);
	void RegisterAction(IWightAction action);
	void RemoveAction(IWightAction action);
}
