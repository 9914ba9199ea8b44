/*
 * Tests translation lookup, language choice, key–value storage, object serialization and search by
 * identity, each in its own fact on the shared host fixture. The language tests change static
 * Translations state, so they clear the chosen language, and the speaker test puts a default
 * service back in finally. The serialization tests round-trip a GameObject through
 * UnitySerializer.SharedInstance and compare the copy's values with the ones set.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TranslationsAndStorageTests : HostFixture
{
	/// <summary>
	/// A language service with priority 1000 that names German as its default, used to show which
	/// language applies when the player has chosen none.
	/// </summary>
	class Speaker : ISpeak
	{
		public int ServicePriority { get { return 1000; } }
		public string GetDefaultLanguage () { return "de"; }
	}

	[Fact]
	public void ALangFileTranslatesItsKeysAndFallsBackToTheKey ()
	{
		Directory.CreateDirectory (dataFolder);
		// Lines hold [key] text; a line without brackets continues the previous entry with a
		// space, so "Neues\nSpiel" reads back as "Neues Spiel", and "New Game" still matches [new
		// game]. Lines starting with # or // are skipped.
		File.WriteAllText (Path.Combine (dataFolder, "de.lang"), "# German\n[yes] Ja\n[new game] Neues\nSpiel\n// end\n");
		new GameObject ("Translations").AddComponent<Translations> ();
		Translations.CurrentLanguage = "de";
		Assert.Equal ("Ja", "yes".Translate ());
		Assert.Equal ("Neues Spiel", "New Game".Translate ());
		Assert.Equal ("quit", "quit".Translate ());
		// No fr.lang exists, so the key comes back unchanged.
		Translations.CurrentLanguage = "fr";
		Assert.Equal ("yes", "yes".Translate ());
		// Clearing the choice keeps this language out of later tests.
		Translations.CurrentLanguage = null;
	}

	[Fact]
	public void TheLanguageComesFromThePlayersChoiceElseTheBestSpeaker ()
	{
		var speaker = new Speaker ();
		Translations.RegisterService (speaker);
		try {
			Assert.Equal ("de", Translations.CurrentLanguage);
			Translations.CurrentLanguage = "fr";
			Assert.Equal ("fr", Translations.CurrentLanguage);
			// With the choice cleared, the highest-priority speaker decides again.
			Translations.CurrentLanguage = null;
			Assert.Equal ("de", Translations.CurrentLanguage);
		} finally {
			// the speaker would stay the best one for the tests after this one
			Translations.RemoveService (speaker);
			Translations.RegisterService (new UnityDefaultLanguage ());
		}
	}

	[Fact]
	public void ProgressIsStoredAndReadBackInTheNextRun ()
	{
		// The values are written before the data folder is set, as a following run would set it,
		// and must still read back afterwards.
		Storage.SetValue ("Progress", 3);
		Storage.SetBoolValue ("Unlocked", true);
		Host.DataFolder = dataFolder;
		Assert.Equal (3, Storage.GetIntValue ("Progress"));
		Assert.True (Storage.GetBoolValue ("Unlocked"));
	}

	public class Settings : MonoBehaviour
	{
		public int count;
		public string title;
		public Vector3 offset;
		public float[] steps;
	}

	[Fact]
	public void AGameObjectIsSerializedAndBuiltBackWithItsValues ()
	{
		var go = new GameObject ("Saved");
		go.transform.position = new Vector3 (1, 2, 3);
		go.transform.rotation = Quaternion.Euler (0, 90, 0);
		var settings = go.AddComponent<Settings> ();
		settings.count = 7;
		settings.title = "seven";
		settings.offset = new Vector3 (0, 1, 0);
		settings.steps = new[] { 0.5f, 1.5f };
		// Deserialize returns a list whose first item is the rebuilt object; NotSame shows that a
		// new GameObject was built.
		var copy = (GameObject)UnitySerializer.SharedInstance.Deserialize (UnitySerializer.SharedInstance.Serialize (go))[0];
		Assert.NotSame (go, copy);
		var read = copy.GetComponent<Settings> ();
		Assert.Equal (7, read.count);
		Assert.Equal ("seven", read.title);
		Assert.Equal (new Vector3 (0, 1, 0), read.offset);
		Assert.Equal (new[] { 0.5f, 1.5f }, read.steps);
		Assert.Equal (new Vector3 (1, 2, 3), copy.transform.position);
		// Rotation may differ by up to 0.1 degrees instead of having to match exactly.
		Assert.True (Quaternion.Angle (go.transform.rotation, copy.transform.rotation) < 0.1f);
	}

	/// <summary>
	/// Makes an object at (x, 0, 0) with a collider and an Identity carrying id, which the index
	/// search in the next test finds by place and identity.
	/// </summary>
	static GameObject Identified (string id, float x)
	{
		var go = new GameObject (id);
		go.transform.position = new Vector3 (x, 0, 0);
		go.AddComponent<BoxCollider> ();
		go.AddComponent<Identity> ().Id = id;
		return go;
	}

	[Fact]
	public void RelationsAndTheIndexFindObjectsByIdentityAndPlace ()
	{
		var player = Identified ("Player", 10);
		var bear = Identified ("Stone", 100);
		Host.Run (2);
		Assert.True (player.Is ("Player"));
		// A comma-separated list matches when any of its entries matches.
		Assert.True (player.Is ("NPC, Player"));
		Assert.False (bear.Is ("Player"));
		// Find is given a range along x: 0 to 20 covers only the player at 10, and 90 to 120 only
		// the stone at 100. Distinct folds repeated results for one target into one.
		Assert.Equal (new[] { player.transform }, StrangeIndex.SharedInstance.Find (0, 20, "Player", "Stone").Select (i => i.Target).Distinct ());
		Assert.Equal (new[] { bear.transform }, StrangeIndex.SharedInstance.Find (90, 120, "Player", "Stone").Select (i => i.Target).Distinct ());
	}

	public class Holder : MonoBehaviour
	{
		public System.Collections.Generic.List<int> counts;
		/// <summary>
		/// An array holding one null element, so the test can show that the null is kept rather
		/// than dropped.
		/// </summary>
		public string[] names = { null };
	}

	[Fact]
	public void AnUnsetListAndAnArrayOfOneNullAreSerializedAndReadBack ()
	{
		var go = new GameObject ("Saved");
		// the stand-in's AddComponent fills list fields, as Unity's serializer does
		go.AddComponent<Holder> ().counts = null;
		var copy = (GameObject)UnitySerializer.SharedInstance.Deserialize (UnitySerializer.SharedInstance.Serialize (go))[0];
		var read = copy.GetComponent<Holder> ();
		// A list that was null must come back null, not empty.
		Assert.Null (read.counts);
		Assert.Equal (new string[] { null }, read.names);
	}
}
