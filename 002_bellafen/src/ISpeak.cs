/// <summary>
/// A source of the default language, registered with Translations.RegisterService; the one with
/// the highest ServicePriority is asked.
/// </summary>
public interface ISpeak {
	int ServicePriority { get; }

	string GetDefaultLanguage ();
}
