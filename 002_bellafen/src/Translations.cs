/*
 * Looks up localized strings by key for the current language. The language comes from PlayerPrefs,
 * else from the highest-priority registered ISpeak service, else "und". Translations come from the
 * inspector or from ".lang" files read in Awake, and each parses lazily into a case-insensitive
 * key-to-text dictionary. Get returns the key itself for the main language, for unknown languages
 * and, unless ShowUntranslatedStrings is on, for missing keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using System.IO;
using System.Linq;



public class Translations : MonoBehaviour {
	public static event Action<string> OnLanguageChanged;

	[Serializable]
	public class Translation {
		public string			language;
		public TextAsset		translation;
		public Font				font;
		public float			sizeFactor				= 1.0f;
		public int				selectionCharOffset;

		[NonSerialized]
		public string			text;

		public Dictionary<string, string> texts;

		/// <summary>
		/// Parses only once, preferring text read from a file over the TextAsset. Entries are
		/// "[key] text"; lines starting with # or // are skipped, and any other line continues the
		/// previous entry.
		/// </summary>
		public void Load () {
			if (texts != null) {
				return;
			}
			texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			var lines = (text ?? translation.text).Split('\n');
			string currentKey = null;
			string currentText = String.Empty;
			foreach (var line in lines) {
				if (line.StartsWith("#") || line.StartsWith("//")) { continue; }
				var m = TagRegex.Match(line);
				if (m.Success) {
					if (currentKey != null) {
						// A repeated key keeps its later text.
						texts[currentKey] = currentText.Trim();
					}
					currentKey = m.Groups[1].Value;
					currentText = line.Substring(m.Length);
				}
				else {
					// Continuations join with a space and the result is trimmed, e.g. "[hi] Hello"
					// followed by "world" gives "Hello world"; lines before the first tag are
					// discarded.
					currentText += " " + line;
				}
			}
			if (currentKey != null) {
				texts[currentKey] = currentText.Trim();
			}
		}

		/// <summary>
		/// The key is everything inside the brackets; "\]" lets a key contain a bracket, kept with
		/// its backslash, and spaces after "]" are not part of the text.
		/// </summary>
		protected static Regex TagRegex = new Regex(@"^\[((?:\\\]|[^\]])+)\]\s*");
	}


	public const string LANGUAGE_KEY	= "Language";
	public const string SHOW_UNTRANSLATED_KEY	= "ShowUntranslated";
	public const string UNDEFINED_LANGUAGE = "und";

	[Header("Main Language")]
	public string mainLanguage			= "en";
	public string mainLanguageName		= "English";
	public Font mainFont;
	public float mainFontSizeFactor = 1.0f;
	public int mainSelectionCharOffset = 16;
	


	#region Load locations
	/// <summary>
	/// List of paths from which to load translation files, in order.
	/// </summary>
	[Header("Loading")]
	public string[]			loadPaths		= new string[] { "%DataPath%/..", "%DataPath%/../.." };
	/// <summary>
	/// File extension used for translation language files.
	/// </summary>
	public string			fileExtension	= ".lang";
	#endregion Load locations

	#region Translations dictionaries
	[Header("Translations")]
	public List<Translation>		translations;
	private static Translation _currentTranslation;
	#endregion Translations dictionaries

	#region Speakers
	private static HashSet<ISpeak>				speakers			= new HashSet<ISpeak>();
	private static ISpeak						activeSpeaker;
	#endregion Speakers

	static Translations () {
		RegisterService(new UnityDefaultLanguage());
	}
	
	protected static Translations instance;
	/// <summary>
	/// Gets mono instance.
	/// </summary>
	/// <value>The instance.</value>
	public static Translations Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Get or set current language.
	/// </summary>
	/// <value>The current language.</value>
	public static string CurrentLanguage {
		get {
			if (PlayerPrefs.HasKey(LANGUAGE_KEY)) {
				return PlayerPrefs.GetString(LANGUAGE_KEY);
			}
			if (activeSpeaker != null) {
				return activeSpeaker.GetDefaultLanguage();
			}
			return UNDEFINED_LANGUAGE;
		}
		set {
			// Null, empty or "und" clears the stored choice so the service default applies again;
			// listeners receive the raw value either way.
			if (String.IsNullOrEmpty(value) || value.EqualsIgnoreCase(UNDEFINED_LANGUAGE)) {
				PlayerPrefs.DeleteKey(LANGUAGE_KEY);
			}
			else {
				PlayerPrefs.SetString(LANGUAGE_KEY, value);
			}
			if (OnLanguageChanged != null) {
				OnLanguageChanged(value);
			}
		}
	}

	public static bool ShowUntranslatedStrings {
		get {
			// An absent key reads as 0, so the setting defaults to off.
			return PlayerPrefs.GetInt(SHOW_UNTRANSLATED_KEY) > 0;
		}
		set {
			if (value) {
				PlayerPrefs.SetInt(SHOW_UNTRANSLATED_KEY, 1);
			}
			else {
				PlayerPrefs.DeleteKey(SHOW_UNTRANSLATED_KEY);
			}
		}
	}

	#region Methods
	/// <summary>
	/// Get the translation for the current language.
	/// </summary>
	/// <value>The current translation.</value>
	protected static Translation CurrentTranslation {
		get {
			var language = CurrentLanguage;
			// This cache check is case-sensitive while the search below is not, so a language
			// cased differently re-runs the search; when nothing matches, the cache stays null and
			// every call searches again.
			if (_currentTranslation != null && _currentTranslation.language == language) {
				return _currentTranslation;
			}
			// Returning null makes Get hand back keys unchanged, which is how the main language is
			// shown.
			if (instance == null || language.EqualsIgnoreCase(UNDEFINED_LANGUAGE) || language.EqualsIgnoreCase(Instance.mainLanguage)) {
				return null;
			}
			_currentTranslation = null;
			foreach (var translation in instance.translations) {
				if (translation.language.EqualsIgnoreCase(language)) {
					_currentTranslation = translation;
					break;
				}
			}
			if (_currentTranslation == null) {
				string prefix = language;
				// Fallback by prefix: "pt-BR" tries languages starting with "pt-", and a bare "de"
				// matches the first entry starting with "de", such as "de-at".
				if (language.Contains('-')) {
					prefix = language.Substring(0, language.IndexOf('-')+1);
				}
				foreach (var translation in instance.translations) {
					if (prefix != null && translation.language.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
						_currentTranslation = translation;
						break;
					}
				}
			}
			return _currentTranslation;
		}
	}

	/// <summary>
	/// Get the translation of a string into the current language.
	/// </summary>
	/// <param name="key">Key.</param>
	public static string Get (string key) {
		if (String.IsNullOrEmpty(key)) {
			return key;
		}

		var translation = CurrentTranslation;
		if (translation != null && translation.texts == null) {
			translation.Load();
		}
		if (translation == null) {
			return key;
		}

		
		if (translation.texts != null && translation.texts.ContainsKey(key)) {
			return translation.texts[key];
		}

		// Marks missing keys as "{key}" when that preference is on.
		if (ShowUntranslatedStrings) {
			return "{"+key+"}";
		}
		return key;
	}

	public static Font CurrentFont {
		get {
			var translation = CurrentTranslation;
			if (translation != null && translation.font != null) {
				return translation.font;
			}
			if (instance != null) {
				return instance.mainFont;
			}
			return null;
		}
	}

	public static float CurrentFontSizeFactor {
		get {
			var translation = CurrentTranslation;
			// A translation's size factor and char offset apply only when it also has its own
			// font; otherwise the main values apply if a main font is set, else 1 and 0.
			if (translation != null && translation.font != null) {
				return translation.sizeFactor;
			}
			if (instance != null && instance.mainFont != null) {
				return instance.mainFontSizeFactor;
			}
			return 1f;
		}
	}

	public static int CurrentSelectionCharOffset {
		get {
			var translation = CurrentTranslation;
			if (translation != null && translation.font != null) {
				return translation.selectionCharOffset;
			}
			if (instance != null && instance.mainFont != null) {
				return instance.mainSelectionCharOffset;
			}
			return 0;
		}
	}


	/// <summary>
	/// Regsiter a service as a potential language source.
	/// </summary>
	/// <param name="service">Service.</param>
	public static void RegisterService (ISpeak service) {
		speakers.Add(service);
		// The service with the highest ServicePriority becomes active; among equal priorities the
		// pick follows HashSet order. Registering the same instance twice changes nothing.
		activeSpeaker = speakers
			.OrderByDescending(s => s.ServicePriority)
			.FirstOrDefault();
	}

	/// <summary>
	/// Unregister a service.
	/// </summary>
	/// <param name="service">Service.</param>
	public static void RemoveService (ISpeak service) {
		// activeSpeaker is recomputed, so a removed service does not stay active.
		speakers.Remove(service);
		activeSpeaker = speakers
			.OrderByDescending(s => s.ServicePriority)
			.FirstOrDefault();
	}


	#region Events
	protected void Awake () {
		// Only the first instance stays; later duplicates destroy themselves, and the kept one is
		// reparented before translations are read from disk.
		if (instance != null) {
			Destroy(this);
		}
		else {
			instance = this;
			transform.parent = Containers.Persistent.transform;

			LoadTranslations();
		}
	}

	#endregion Events

	/// <summary>
	/// Load translations from load paths.
	/// </summary>
	protected void LoadTranslations () {
		foreach (var loadPath in loadPaths) {
			var path = loadPath;
			// Placeholders expand to the data path, persistent data path and the user's personal
			// and desktop folders; missing directories are skipped. A file in a later path
			// overrides an earlier one of the same language.
			path = path.Replace("%DataPath%", Application.dataPath);
			path = path.Replace("%PersistentDataPath%", Application.persistentDataPath);
			path = path.Replace("%Personal%", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			path = path.Replace("%Desktop%", Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));

			if (!Directory.Exists(path)) { continue; }
			foreach (var filePath in Directory.GetFiles(path)) {
				if (Path.HasExtension(filePath) && Path.GetExtension(filePath).EqualsIgnoreCase(fileExtension)) {
					LoadTranslation(filePath);
				}
			}
		}
	}

	/// <summary>
	/// Load a single translation from a path.
	/// </summary>
	/// <param name="path">Path.</param>
	protected bool LoadTranslation (string path) {
		if (!File.Exists(path)) {
			Log.Warn("Translation file {0} does not exist", path);
			return false;
		}

		// The file name, lowercased, is the language code, e.g. "de-AT.lang" becomes "de-at".
		var languageKey = Path.GetFileNameWithoutExtension(path).ToLower();
		string text = null;
		try {
			text = File.ReadAllText(path);
		}
		catch (Exception) {
			Log.Warn("Could not load translation file at {0}", path);
			return false;
		}
		
		var translation = new Translation() {
			language = languageKey,
			text = text,
		};
		translation.Load();
		
		string fontName;
		// The "font" entry names a font already assigned to another translation; without a match
		// no font is set. These setting keys also remain in texts.
		if (translation.texts.TryGetValue("font", out fontName)) {
			foreach (var t in translations) {
				if (t.font != null && t.font.name == fontName) {
					translation.font = t.font;
					break;
				}
			}
		}
		
		string sizeFactor;
		float psize;
		// The invariant culture reads "1.25" with a dot on every system; an unparsable value keeps
		// the default of 1.
		if (translation.texts.TryGetValue("fontSizeFactor", out sizeFactor) && Single.TryParse(sizeFactor, NumberStyles.Float, CultureInfo.InvariantCulture, out psize)) {
			translation.sizeFactor = psize;
		}
		
		string selectionCharOffset;
		int offsetVal;
		if (translation.texts.TryGetValue ("fontSelectionCharOffset", out selectionCharOffset) && Int32.TryParse(selectionCharOffset, out offsetVal)) {
			translation.selectionCharOffset = offsetVal;
		}

		// Replaces any translation of the same language in place, including one set in the
		// inspector.
		for (int i = 0; i < translations.Count; i++) {
			if (translations[i].language.EqualsIgnoreCase(translation.language)) {
				translations[i] = translation;
				return true;
			}
		}
		translations.Add(translation);
		return true;
	}
	#endregion Methods	
}
