/*
 * Provides a static front for key-value settings over any number of registered stores. Reads go
 * only to the store with the highest ServicePriority, while writes go to every store, so
 * lower-priority stores keep a copy. The static constructor registers the PlayerPrefs store first,
 * so one store is present until it is removed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Storage
{
	static HashSet<IStore> stores = new HashSet<IStore>();
	
	static IStore activeStore;
	
	static Storage()
	{
		RegisterService(new UnityPlayerPrefsStorage());
	}
	
	// Storage
	
	public static bool HasValue(string name)
	{
		if (activeStore == null) return false;
		return activeStore.HasValue(name);
	}
	
	public static string GetValue(string name)
	{
		if (activeStore == null) return null;
		return activeStore.GetValue(name);
	}
	
	public static void SetValue(string name, string value)
	{
		if (stores.Count == 0) return;

		foreach (var store in stores)
		{
			store.SetValue(name, value);
		}
	}
	
	public static int GetIntValue(string name)
	{
		string value = GetValue(name);
		if (value == null) return 0;
		
		int i;
		// A value that does not parse gives 0, the same as a missing one.
		int.TryParse(value, out i);
		return i;
	}
	
	public static float GetFloatValue(string name)
	{
		string value = GetValue(name);
		if (value == null) return 0f;
		
		float f;
		float.TryParse(value, out f);
		return f;
	}
	
	public static bool GetBoolValue(string name)
	{
		string value = GetValue(name);
		if (value == null) return false;
		
		bool f;
		if (bool.TryParse(value, out f)) return f;
		// True or False is accepted in any case, and otherwise only 1 counts as true, which
		// matches the 1 and 0 that SetBoolValue writes.
		return value == "1";
	}
	
	public static void SetValue(string name, int value)
	{
		SetValue(name, value.ToString());
	}
	
	public static void SetValue(string name, float value)
	{
		SetValue(name, value.ToString("R")); // round trip
	}
	
	public static void SetBoolValue(string name, bool value)
	{
		SetValue(name, value? "1" : "0");
	}
	
	// Services
	
	public static void RegisterService(IStore service)
	{
		// Registering the same store twice has no further effect, since the set holds it once.
		stores.Add(service);
		
		// prefer highest priority service as active
		activeStore = stores.OrderByDescending(s => s.ServicePriority).FirstOrDefault();
	}
	
	public static void RemoveService(IStore service)
	{
		// activeStore is recomputed so reads move to the highest remaining service.
		stores.Remove(service);
		activeStore = stores.OrderByDescending(s => s.ServicePriority).FirstOrDefault();
	}
}
