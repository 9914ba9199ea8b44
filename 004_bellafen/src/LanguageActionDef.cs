/*
 * A language menu option. It builds (code, display name) pairs from the loaded translations plus
 * the main language, sorts them by code and shows the names. Choosing an option, executing the
 * entry or closing the menu sets the current language and reloads the menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageActionDef : MenuActionDef {

	/// <summary>
	/// After sorting, the indices match entry.options, so selectedOption indexes this array
	/// directly.
	/// </summary>
	protected KeyValuePair<string, string>[] languages;

	public override bool Translate { get { return false; } }

	public override void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		entry.loopOptions = true;

		var tls = Translations.Instance;
		// One extra slot holds the main language, which is not among the translations.
		languages = new KeyValuePair<string, string>[tls.translations.Count + 1];
		int i = 0;
		for(; i < tls.translations.Count; i++) {
			var tl = tls.translations[i];
			languages[i] = new KeyValuePair<string, string>(tl.language, tl.language.Translate());
		}
		languages[i] = new KeyValuePair<string, string>(tls.mainLanguage, tls.mainLanguageName);

		System.Array.Sort(languages, (a, b) => a.Key.CompareTo(b.Key));

		string[] options = new string[languages.Length];
		for(i = 0; i < languages.Length; i++) {
			options[i] = languages[i].Value;
		}
		entry.options = options;

		entry.selectedOption = System.Array.FindIndex(languages, l => l.Key == Translations.CurrentLanguage);
		// A current language that is not in the list falls back to the main language.
		if(entry.selectedOption < 0) {
			entry.selectedOption = System.Array.FindIndex(languages, l => l.Key == tls.mainLanguage);
		}

	}

	public override void MenuOptionSelect(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		ApplyChanges(menu, entry);
	}

	public override void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		ApplyChanges(menu, entry);
	}

	public override void MenuClosed(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		ApplyChanges(menu, entry);
	}

	protected void SaveChanges(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		Translations.CurrentLanguage = languages[entry.selectedOption].Key;
	}

	protected void ApplyChanges(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		SaveChanges(menu, entry);
		// The reload lets the menu's labels pick up the new language.
		menu.Reload();
	}

}
