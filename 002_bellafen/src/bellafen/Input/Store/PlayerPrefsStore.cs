using System.Collections.Generic;

using UnityEngine;

namespace bellafen.Input.Store {

/// <summary>
/// Keeps a board's changes in Unity's PlayerPrefs.
/// 
/// The board only saves modified outputs, so a saved key that is not saved again (its output was
/// reset) is deleted when saving completes; the keys are known from loading, which asks for all.
/// </summary>
public class PlayerPrefsStore : ISwitchStore {
    
    protected HashSet<string> knownKeys = new HashSet<string>();
    protected HashSet<string> savedKeys = new HashSet<string>();
    
    public void OnLoadBegin(Switch board) {}
    
    public string Load(Switch board, string key) {
        knownKeys.Add(key);
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
    }
    
    public void OnLoadComplete(Switch board) {}
    
    public void OnSaveBegin(Switch board) {
        savedKeys.Clear();
    }
    
    public void Save(Switch board, string key, string value) {
        knownKeys.Add(key);
        savedKeys.Add(key);
        PlayerPrefs.SetString(key, value);
    }
    
    public void OnSaveComplete(Switch board) {
        foreach (var key in knownKeys) {
            if (!savedKeys.Contains(key)) PlayerPrefs.DeleteKey(key);
        }
        PlayerPrefs.Save();
    }
}

}
