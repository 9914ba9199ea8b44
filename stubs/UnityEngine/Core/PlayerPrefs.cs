// Stand-in for the Unity engine: PlayerPrefs, kept in a file under the Host's data folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine (Host.DataFolder, "PlayerPrefs.txt"); } }

		internal static void Reload () { values = null; }

		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string> ();
					if (File.Exists (FilePath))
						foreach (var line in File.ReadAllLines (FilePath)) {
							var tab = line.IndexOf ('\t');
							if (tab > 0)
								values[Unescape (line.Substring (0, tab))] = Unescape (line.Substring (tab + 1));
						}
				}
				return values;
			}
		}

		static string Escape (string s) { return s.Replace ("\\", "\\\\").Replace ("\t", "\\t").Replace ("\n", "\\n"); }

		static string Unescape (string s) { return s.Replace ("\\n", "\n").Replace ("\\t", "\t").Replace ("\\\\", "\\"); }

		public static void Save ()
		{
			Directory.CreateDirectory (Host.DataFolder);
			File.WriteAllLines (FilePath, Values.Select (p => Escape (p.Key) + "\t" + Escape (p.Value)));
		}

		static void Set (string key, string value)
		{
			Values[key] = value;
			// Each set rewrites the file; Unity holds changes in memory until Save or quit.
			Save ();
		}

		static string Get (string key)
		{
			string value;
			return Values.TryGetValue (key, out value) ? value : null;
		}

		public static void SetInt (string key, int value) { Set (key, value.ToString (CultureInfo.InvariantCulture)); }
		public static void SetFloat (string key, float value) { Set (key, value.ToString ("R", CultureInfo.InvariantCulture)); }
		public static void SetString (string key, string value) { Set (key, value); }

		/// <summary>
		/// Any stored text that parses counts, so SetString("n", "5") then GetInt("n") gives 5;
		/// Unity returns the default for a value of another type.
		/// </summary>
		public static int GetInt (string key, int defaultValue = 0)
		{
			int value;
			return int.TryParse (Get (key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static float GetFloat (string key, float defaultValue = 0f)
		{
			float value;
			return float.TryParse (Get (key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static string GetString (string key, string defaultValue = "") { return Get (key) ?? defaultValue; }

		public static bool HasKey (string key) { return Values.ContainsKey (key); }

		public static void DeleteKey (string key)
		{
			if (Values.Remove (key))
				Save ();
		}

		public static void DeleteAll ()
		{
			Values.Clear ();
			Save ();
		}
	}
}
