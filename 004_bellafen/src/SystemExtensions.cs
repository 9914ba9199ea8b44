using System;
using System.Linq;

/// <summary>
/// Typed forms of the Enum helpers. The value argument only names the enum type; e.g.
/// GetValues(WightChannelType.None) gives every WightChannelType.
/// </summary>
public static class SystemExtensions {
	public static T[] GetValues<T>(T anyValue) where T : struct {
		return Enum.GetValues(typeof(T)).Cast<T>().ToArray();
	}

	public static string[] GetNames<T>(T anyValue) where T : struct {
		return Enum.GetNames(typeof(T));
	}

	/// <summary>Parses text as a T into result; on failure result becomes defaultValue and it returns false.</summary>
	public static bool TryParse<T>(T defaultValue, string text, bool ignoreCase, ref T result) where T : struct {
		T parsed;
		if (Enum.TryParse(text, ignoreCase, out parsed)) {
			result = parsed;
			return true;
		}
		result = defaultValue;
		return false;
	}
}
