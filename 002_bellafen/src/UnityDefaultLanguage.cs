/*
 * Supplies the default language for an ISpeak service by reading Unity's system language and
 * turning it into a short language code through a fixed table. Languages outside the table, and
 * Unknown, become "und".
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0649
public class UnityDefaultLanguage : ISpeak
{
	/// <summary>
	/// Any SystemLanguage value not listed here falls back to "und" in SystemLanguageToISO6392.
	/// SerboCroatian is mapped to "hr".
	/// </summary>
	private static Dictionary<SystemLanguage, string> systemLanguageToISO6392 =
		new Dictionary<SystemLanguage, string> ()
	{
		{ SystemLanguage.Afrikaans, "af" },
		{ SystemLanguage.Arabic, "ar" },
		{ SystemLanguage.Basque, "eu" },
		{ SystemLanguage.Belarusian, "be" },
		{ SystemLanguage.Bulgarian, "bg" },
		{ SystemLanguage.Catalan, "ca" },
		{ SystemLanguage.Chinese, "zh" },
		{ SystemLanguage.Czech, "cs" },
		{ SystemLanguage.Danish, "da" },
		{ SystemLanguage.Dutch, "nl" },
		{ SystemLanguage.English, "en" },
		{ SystemLanguage.Estonian, "et" },
		{ SystemLanguage.Faroese, "fo" },
		{ SystemLanguage.Finnish, "fi" },
		{ SystemLanguage.French, "fr" },
		{ SystemLanguage.German, "de" },
		{ SystemLanguage.Greek, "el" },
		{ SystemLanguage.Hebrew, "he" },
		{ SystemLanguage.Hungarian, "hu" },
		{ SystemLanguage.Icelandic, "is" },
		{ SystemLanguage.Indonesian, "id" },
		{ SystemLanguage.Italian, "it" },
		{ SystemLanguage.Japanese, "ja" },
		{ SystemLanguage.Korean, "ko" },
		{ SystemLanguage.Latvian, "lv" },
		{ SystemLanguage.Lithuanian, "lt" },
		{ SystemLanguage.Norwegian, "no" },
		{ SystemLanguage.Polish, "pl" },
		{ SystemLanguage.Portuguese, "pt" },
		{ SystemLanguage.Romanian, "ro" },
		{ SystemLanguage.Russian, "ru" },
		{ SystemLanguage.SerboCroatian, "hr" },
		{ SystemLanguage.Slovak, "sk" },
		{ SystemLanguage.Slovenian, "sl" },
		{ SystemLanguage.Spanish, "es" },
		{ SystemLanguage.Swedish, "sv" },
		{ SystemLanguage.Thai, "th" },
		{ SystemLanguage.Turkish, "tr" },
		{ SystemLanguage.Ukrainian, "uk" },
		{ SystemLanguage.Vietnamese, "vi" },
		{ SystemLanguage.Unknown, "und" }
	};

	public static string SystemLanguageToISO6392 (SystemLanguage language)
	{
		string iso;
		// TryGetValue keeps unlisted enum values from throwing, and they return the same "und"
		// code as Unknown.
		if (systemLanguageToISO6392.TryGetValue(language, out iso)) {
			return iso;
		} else {
			return "und";
		}
	}

	#region ISpeak implementation

	public string GetDefaultLanguage ()
	{
		// Reads Application.systemLanguage on every call, so the result follows the current system
		// setting rather than a cached one.
		return SystemLanguageToISO6392 (Application.systemLanguage);
	}

	public int ServicePriority
	{
		get {
			// This service reports a fixed priority of 0.
			return 0;
		}
	}

	#endregion
}
