using System;
using System.Collections.Generic;

public static class StringExtensions {
	public static bool EqualsIgnoreCase(this string text, string other) {
		return string.Equals(text, other, StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>Splits a list like "a, b,c" the way identities are split (Relations.SplitIdentities).</summary>
	public static string[] SplitCommaSeparated(this string text) {
		return Relations.SplitIdentities(text);
	}

	public static bool IsNullOrEmpty(this string text) {
		return string.IsNullOrEmpty(text);
	}

	/// <summary>Replaces every prefix + key + suffix in text, e.g. "{Jump}", by the key's value.</summary>
	public static string Replace(this string text, IDictionary<string, string> replacements, string prefix, string suffix) {
		foreach (var pair in replacements)
			text = text.Replace(prefix + pair.Key + suffix, pair.Value);
		return text;
	}

	public static string Join(this IEnumerable<string> parts, string separator) {
		return string.Join(separator, parts);
	}
}
