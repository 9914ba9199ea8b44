/// <summary>
/// Store of string values looked up by name, ranked by a ServicePriority.
/// </summary>
public interface IStore {
	int ServicePriority { get; }
	
	bool HasValue(string name);
	string GetValue(string name);
	void SetValue(string name, string value);
}
