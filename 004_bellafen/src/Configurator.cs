using System;
using System.Collections.Generic;
using UnityEngine;

// Sets member variables on this object or children using reflection.
public class Configurator : MonoBehaviour
{
    // A single gameobject configuration
	[Serializable]
	public class Config
	{
        // The name of this configuration (optional, but recommended for documentation purposes)
		public string name = "Untitled";
	}
	
	/// <summary>
	/// Member configs resolve a path below this transform and write a value through reflection.
	/// oldValue holds what was there before the set was applied, so disabling the set can write it
	/// back.
	/// </summary>
	[Serializable]
	public class MemberConfig : Config
	{
        // The path to the member on the target object
		public string path;
        // Specifies whether the value parameter should be set or remain unchanged from its default value
        public bool valueIsSet;
        // The value to set on the target member
		public object value;

        /// <summary>
        /// Not serialized, so the backup only lives while the set stays applied during this
        /// session.
        /// </summary>
        [NonSerialized]
        public object oldValue;
	}
	
	[Serializable]
	public class ActiveConfig : Config
	{
        // The gameobject that should be enabled or disabled
		public GameObject target;
        // Should the target object be enabled or disabled for this configuration
        public bool active;

        /// <summary>
        /// Captured from target.activeSelf when the set is enabled, and restored when the set is
        /// disabled.
        /// </summary>
        public bool oldActive;

    }
	
    // A named set of ActiveConfig and MemberConfigurations
	[Serializable]
	public class ConfigSet
	{
        // The name of the configuration (must be unique) that is used to enable or disable it
		public string name = "Untitled";
        // A set of active or member configurations
        public List<Config> configs = new List<Config>();
	}

    public const string ACTIVE = "Active";

    /// <summary>
    /// Static so that sets and their enabled state outlive level loads for configurators with
    /// persist set. Entries are keyed by set name, so equally named sets on different persistent
    /// configurators share one entry.
    /// </summary>
    public static Dictionary<string, ConfigSet> persistentSets;
    public static List<string> enabledPersistentSets;

    // Store active configuration sets across levels
    public bool persist;

    // We cannot serialize SerializeObject, so we serialize it to a string in Inspector
    public UnitySerializer.SerializedValue serializedSets;
    // Set of configuration sets that are currently active
    public List<string> enabledSets;

    // This is the set of ConfigSet tuples as above
	[NonSerialized]
	public List<ConfigSet> sets;
	
    // Call this if either serializedSets or enabledSets was changed
	public void Load(bool reload = false)
	{
        // Without serialized data there is nothing to deserialize, and sets stays null.
        if(serializedSets == null)
        {
            return;
        }

        // Deserializing creates new ConfigSet objects without the stored backups. So it only runs
        // on first load or when reload is requested.
        if(reload || sets == null)
        {
            var data = UnitySerializer.SharedInstance.Deserialize(serializedSets);
            if(data != null)
            {
                // The deserialized payload holds the set list as its first element.
                sets = (List<ConfigSet>)data[0];
            }

            if(enabledSets == null)
            {
                enabledSets = new List<string>();
            }

            // The static tables are only touched in play mode.
            if(persist && Application.isPlaying)
            {
                if(persistentSets == null)
                {
                    persistentSets = new Dictionary<string, ConfigSet>();
                }

                if(enabledPersistentSets == null)
                {
                    enabledPersistentSets = new List<string>();
                }

                // Synchronize the persistent sets with the new sets
                for(int i = 0; i < sets.Count; i++)
                {
                    var name = sets[i].name;
                    // A set seen earlier wins. This configurator takes the shared instance,
                    // keeping backups from earlier levels, and the global enabled state overrides
                    // the local one. On first sighting, the local set and its enabled state are
                    // published instead.
                    if(persistentSets.ContainsKey(name))
                    {
                        // Set this this configurator's version of the configuration (which may have been deserialized again)
                        sets[i] = persistentSets[name];
                        
                        // The enabled/disabled state is a global concern, so we assign it now
                        SyncEnabled(enabledPersistentSets, enabledSets, name);
                    }
                    else
                    {
                        persistentSets[sets[i].name] = sets[i];

                        // The enabled/disabled state is a global concern, so we assign it now
                        SyncEnabled(enabledSets, enabledPersistentSets, name);
                    }
                }
            }
        }
	}

    public bool IsEnabled(string name)
    {
        return enabledSets != null && enabledSets.Contains(name);
    }

    /// <summary>
    /// Only records the state and applies nothing. Each name is held at most once in the list.
    /// </summary>
    public void SetEnabled(string name, bool enable)
    {
        // Keep a list of enabled sets for later to be able to toggle them off
        bool wasEnabled = enabledSets.Contains(name);
        if(!wasEnabled && enable)
        {
            enabledSets.Add(name);
        }
        else if(wasEnabled && !enable)
        {
            enabledSets.Remove(name);
        }
    }

    public void ToggleSet(ConfigSet configSet)
    {
        ApplySet(configSet, !IsEnabled(configSet.name));
    }

    /// <summary>
    /// Makes target's membership of name match source's. Other names are left untouched.
    /// </summary>
    protected void SyncEnabled(List<string> source, List<string> target, string name)
    {
        bool wasEnabled = source.Contains(name);
        bool isEnabledAlready = target.Contains(name);
        if(wasEnabled && !isEnabledAlready)
        {
            target.Add(name);
        }
        else if(!wasEnabled && isEnabledAlready)
        {
            target.Remove(name);
        }
    }
	
    // This is the main part that sets the actual reflective values or toggles gameobjects
	protected void ApplySet(ConfigSet configSet, bool enable)
	{
        // Enabling backs up the current state before overwriting it, and disabling writes that
        // backup back. Enabling twice in a row replaces the backup with the already applied value.
        SetEnabled(configSet.name, enable);

        foreach(var config in configSet.configs)
		{
			// Check the simple case of checking an object's active state.
			if(config is ActiveConfig) {
				var aconfig = config as ActiveConfig;
				if(aconfig != null)
				{
                    bool state;
					if (enable) {
						state = aconfig.active;
						aconfig.oldActive = aconfig.target.activeSelf;
					} else {
						state = aconfig.oldActive;
					}

                    aconfig.target.SetActive(state);
				}
			} 
			// Check the second case of setting a member via reflection.
			else {
				var mconfig = config as MemberConfig;
				var resolved = ReflectionHelper.ResolvePath(transform, mconfig.path);

				// We could not find the object
				if(resolved == null) {
                    // An unresolved path skips only this entry; the rest of the set is still
                    // applied.
                    continue;
                }

                object value;
                // Backup the previous value so we can return to it
				if(enable) {
					value = mconfig.value;
					mconfig.oldValue = ReflectionHelper.GetValue(resolved.memberInfo, resolved.target);
				} else {
					value = mconfig.oldValue;
				}
				
                ReflectionHelper.SetValue(resolved.memberInfo, resolved.target, value);
			}
		}
	}

    // Set the initial values based on configurationSets
    protected void Awake()
    {
        // Load first, so sets and enabledSets reflect the persistent state before the enabled sets
        // are applied.
        Load();

        if(sets != null)
        {
            foreach (var configSet in sets)
            {
                if(!IsEnabled(configSet.name))
                {
                    continue;
                }

                ApplySet(configSet, true);
            }
        }
    }

    protected void OnDisable()
    {
        if(persist && Application.isPlaying)
        {
            // This copies the enabled state of this configurator's sets into the static list.
            if(sets != null && enabledPersistentSets != null)
            {
                foreach(var configSet in sets)
                {
                    SyncEnabled(enabledSets, enabledPersistentSets, configSet.name);
                }
            }
        }
    }
}
