using System.Collections.Generic;

using UnityEngine;

namespace bellafen.Input.Store {

/// <summary>
/// Keeps a board's changes in Unity's PlayerPrefs.
/// 
/// The board only saves modified outputs, so a saved key that is not saved again (its output was
/// reset) is deleted when saving completes; the keys are known from loading, which asks for all.
/// The store is shared, so each board deletes only the keys it knows itself.
/// </summary>
public class PlayerPrefsStore : ISwitchStore {
    
    protected Dictionary<Switch, HashSet<string>> knownKeys = new Dictionary<Switch, HashSet<string>>();
    protected HashSet<string> savedKeys = new HashSet<string>();
    
    protected HashSet<string> KnownKeys(Switch board) {
        if (!knownKeys.ContainsKey(board)) knownKeys[board] = new HashSet<string>();
        return knownKeys[board];
    }
    
    public void OnLoadBegin(Switch board) {}
    
    public string Load(Switch board, string key) {
        KnownKeys(board).Add(key);
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
    }
    
    public void OnLoadComplete(Switch board) {}
    
    public void OnSaveBegin(Switch board) {
        savedKeys.Clear();
    }
    
    public void Save(Switch board, string key, string value) {
        KnownKeys(board).Add(key);
        savedKeys.Add(key);
        PlayerPrefs.SetString(key, value);
    }
    
    public void OnSaveComplete(Switch board) {
        foreach (var key in KnownKeys(board)) {
            if (!savedKeys.Contains(key)) PlayerPrefs.DeleteKey(key);
        }
        PlayerPrefs.Save();
    }
}

}
