/// <summary>
/// Action a wight can run, driven through a context it creates; CanExecute, Execute and Finish all
/// take that context, and Type, Channels and Priority describe the action.
/// </summary>
public interface IWightAction : IWightComponent {
	string Type { get; }
	WightChannelType Channels { get; }
	int Priority { get; }
	
	WightActionContext CreateContext(string type, IWightComponent callingComponent, params object[] parameters);
	bool CanExecute(WightActionContext context);
	void Execute(WightActionContext context);
	void Finish(WightActionContext context);
}
