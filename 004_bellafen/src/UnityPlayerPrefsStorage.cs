/*
 * Stores values as Unity PlayerPrefs strings with priority 0, so any store with a higher priority
 * takes the reads.
 */
using UnityEngine;

public class UnityPlayerPrefsStorage : IStore
{
	public bool HasValue(string name)
	{
		return PlayerPrefs.HasKey(name);
	}
	
	public string GetValue(string name)
	{
		return PlayerPrefs.GetString(name);
	}
	
	public void SetValue(string name, string value)
	{
		PlayerPrefs.SetString(name, value);
	}

	public int ServicePriority { get { return 0; } }
}
