/*
 * Rebuilds the list of per-module config values from a serialized string at Awake. Object
 * references are stored separately, as parallel key and value arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MasterWightConfig : MonoBehaviour
{
	[Serializable]
	public class ConfigValue
	{
		public string moduleIdentifier;

		public int configId;

		public object value;
	}

	public string serializedValues;

	public string[] serializedReferencesKeys;

	public UnityEngine.Object[] serializedReferencesValues;

	[NonSerialized]
	public List<ConfigValue> values;

	protected void Awake()
	{
		Dictionary<string, UnityEngine.Object> dictionary = new Dictionary<string, UnityEngine.Object>();
		// The keys and values arrays are paired by index. If a key repeats, the later value
		// overwrites the earlier one.
		for (int num = 0; num < serializedReferencesKeys.Length; num++)
		{
			dictionary[serializedReferencesKeys[num]] = serializedReferencesValues[num];
		}
		// The deserialized result is read as an object array whose first element is the
		// ConfigValue list. values is not serialized, so it exists only after Awake.
		values = (UnitySerializer.SharedInstance.Deserialize(serializedValues, dictionary) as object[])[0] as List<ConfigValue>;
	}
}
