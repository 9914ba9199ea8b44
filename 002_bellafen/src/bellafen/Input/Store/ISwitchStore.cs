namespace bellafen.Input.Store {

/// <summary>
/// Where a <see cref="Switch"/> keeps the user's changes to its outputs, as strings under keys
/// the board builds (e.g. "Main:2:Output:KeyboardJump").
/// </summary>
public interface ISwitchStore {
    void OnLoadBegin(Switch board);
    /// <summary>The value stored under key, or null when there is none.</summary>
    string Load(Switch board, string key);
    void OnLoadComplete(Switch board);
    
    void OnSaveBegin(Switch board);
    void Save(Switch board, string key, string value);
    void OnSaveComplete(Switch board);
}

}
