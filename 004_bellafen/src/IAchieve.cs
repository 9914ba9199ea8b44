/// <summary>
/// Receives Achieved calls carrying a string identifier and reports readiness through IsReady.
/// </summary>
public interface IAchieve {
	bool IsReady { get; }
	
	void Achieved(string identifier);
}
