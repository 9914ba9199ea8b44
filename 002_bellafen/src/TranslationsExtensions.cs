/*
 * Lets a key be translated with key.Translate(), which returns Translations.Get(key).
 */
using UnityEngine;

public static class TranslationsExtensions {
	public static string Translate (this string input) {
		return Translations.Get(input);
	}
}
