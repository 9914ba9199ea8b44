/// <summary>
/// Read-only view of a channel's current and last action, each with its context.
/// </summary>
public interface IWightChannelInternal {
	IWightAction CurrentAction { get; }
	WightActionContext CurrentContext { get; }
	IWightAction LastAction { get; }
	WightActionContext LastContext { get; }
}
