/// <summary>
/// Component bound to a core and a module, initialized and loaded in separate steps.
/// </summary>
public interface IWightComponent {
	WightCore Core { get; set; }
	WightModule Module { get; set; }
	bool IsReady { get; }
	
	bool IsInitialized { get; }
	void Initialize();
	
	bool IsLoaded { get; }
	void Load();
}
