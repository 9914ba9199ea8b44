/*
 * Connects the game to the Steam client for achievements, cloud-saved key-value storage and the
 * default language. Start starts the Steamworks API and then, depending on the restart, library
 * and subscription checks, either quits or stays inert. Otherwise it requests stats, loads the
 * remote file and registers itself with Storage and Translations. Update pumps Steam callbacks and
 * retries storing stats, while OnDestroy writes the storage file back and shuts the API down.
 * Achievements are sent only after the stats callback has succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;

public class Steam : MonoBehaviour, IAchieve, IStore, ISpeak
{
	private const string storageFilename = "data.dat";
	
	public int appId;
	public bool enableAchievements = true;
	public bool enableStorage = true;
	public bool enableDefaultLanguage = true;
	
	int IStore.ServicePriority { get { return 100; } }
	int ISpeak.ServicePriority { get { return 100; } }
	
	public static Steam Instance { get; protected set; }
	public CGameID GameId { get; protected set; }
	public bool Initialized { get; protected set; }
	public bool reopenInSteam;
	public bool checkSubscription;
	protected Callback<UserStatsReceived_t> callbackUserStatsReceived;
	protected bool storeStats;
	
	private Dictionary<string, string> storage;
	private bool storageLoadFailed;
	
	protected void Start()
	{
		// With no app id nothing starts. Initialized stays false, so Update and OnDestroy do
		// nothing either.
		if (appId == 0) return;
		if (Instance != null && Instance != this)
		{
			// Only this component is destroyed, not its GameObject.
			Destroy(this);
			return;
		}
		
		transform.parent = Containers.Persistent.transform;
		Instance = this;
		DontDestroyOnLoad(gameObject);
		
		// check packaging
		if (!Packsize.Test())
		{
			// ERROR
		}
		
		if (!DllCheck.Test())
		{
			// ERROR
		}
		
		// Start API
		try
		{
			if (reopenInSteam && SteamAPI.RestartAppIfNecessary(new AppId_t((uint)appId)))
			{
				Application.Quit();
				return;
			}
			
			Initialized = SteamAPI.Init();
			if (!Initialized) return;
		}
		catch (System.DllNotFoundException)
		{
			Application.Quit();
			return;
		}
		
		if (!SteamApps.BIsSubscribed())
		{
			if (checkSubscription)
			{
				Application.Quit();
			}
			else
			{
				// Without a subscription and without checkSubscription, the component stays in
				// place but inert and registers no services.
				Initialized = false;
			}
			
			return;
		}
		
		GameId = new CGameID(SteamUtils.GetAppID());
		
		// Attach our callback
		SteamClient.SetWarningMessageHook(SteamAPIDebugTextHook);
		
		// Don't run if no user is logged in
		if (SteamUser.BLoggedOn())
		{
			if (enableAchievements)
			{
				// request stats
				callbackUserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
				// The callback created above is kept in a field so it stays referenced while the
				// component lives.
				SteamUserStats.RequestCurrentStats();
			}
			
			// Priority 100 outranks the PlayerPrefs store's 0, so once registered, Storage reads
			// come from here. After a failed load the component is not registered.
			if (enableStorage)
			{
				// load storage
				LoadStorage();
				
				// bind
				if (!storageLoadFailed) Storage.RegisterService(this);
			}
		}
		
		// Localization
		if (enableDefaultLanguage)
		{
			Translations.RegisterService(this);
		}
	}
	
	private void OnDestroy()
	{
		if (!Initialized) return;
		
		// save storage
		if (SteamUser.BLoggedOn() && enableStorage)
		{
			SaveStorage();
		}
		
		SteamAPI.Shutdown();
	}
	
	private void Update()
	{
		if (!Initialized) return;
		
		SteamAPI.RunCallbacks();
		
		if (storeStats)
		{
			// The flag clears only when StoreStats succeeds, so a failed store is retried every
			// frame.
			storeStats = !SteamUserStats.StoreStats();
		}
	}
	
	private void SteamAPIDebugTextHook(int nSeverity, System.Text.StringBuilder pchDebugText)
	{
		Debug.LogWarning(pchDebugText);
	}
	
	// Achievements
	
	public bool IsReady { get; protected set; }
	
	private void OnUserStatsReceived(UserStatsReceived_t args)
	{
		// Callbacks for other game ids are ignored.
		if (!Initialized || args.m_nGameID != (ulong)GameId) return;
		
		if (args.m_eResult == EResult.k_EResultOK)
		{
			if (AchievementManager.Instance != null)
			{
				// IsReady is set only when an AchievementManager exists to register with.
				IsReady = true;
				AchievementManager.Instance.RegisterService(this);
			}
		}
	}
	
	public void Achieved(string identifier)
	{
		if (!Initialized || !IsReady) return;
		
		SteamUserStats.SetAchievement(identifier);
		storeStats = true;
	}
	
	public void ResetAchievements()
	{
		if (!Initialized || !IsReady) return;
		
		SteamUserStats.ResetAllStats(bAchievementsToo: true);
		storeStats = true;
	}
	
	// Storage
	
	private void LoadStorage()
	{
		// If the file is absent or empty, nothing is parsed and storage becomes a new empty
		// dictionary.
		byte[] data = new byte[SteamRemoteStorage.GetFileSize(storageFilename)];
		int size = SteamRemoteStorage.FileRead(storageFilename, data, data.Length);
		if (size > 0)
		{
			try
			{
				using (MemoryStream ms = new MemoryStream(data, 0, size))
				{
					// only the storage dictionary's types may be read
					BinaryFormatter bf = new BinaryFormatter();
					bf.Binder = new StorageBinder();
					
					// A stream holding any other allowed type leaves storage null here, so it is
					// replaced with an empty dictionary below.
					storage = bf.Deserialize(ms) as Dictionary<string, string>;
				}
			}
			catch (Exception e)
			{
				// keep the cloud file as it is rather than replacing it with an empty dictionary
				storageLoadFailed = true;
				Debug.LogException(e);
			}
		}
		
		if (storage == null)
		{
			storage = new Dictionary<string, string>();
		}
	}
	
	private void SaveStorage()
	{
		if (storageLoadFailed) return;
		
		try
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// The simple assembly format writes assembly names without version information.
				// Any error while saving is swallowed.
				new BinaryFormatter { AssemblyFormat = FormatterAssemblyStyle.Simple }.Serialize(ms, storage);
				
				byte[] data = ms.GetBuffer();
				SteamRemoteStorage.FileWrite(storageFilename, data, data.Length);
			}
		}
		catch (Exception)
		{
		}
	}
	
	/// <summary>
	/// Resolves each type named in the stream and throws SerializationException for any type it
	/// cannot find or does not allow. LoadStorage catches this as a failed load.
	/// </summary>
	private class StorageBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName, false);
			if (type == null || !IsAllowed(type))
			{
				throw new SerializationException("Type not allowed in storage: " + typeName);
			}
			
			return type;
		}
		
		private static bool IsAllowed(Type type)
		{
			// Arrays are judged by their element type, and generic types by every type argument,
			// recursively. Dictionary<string,string> passes, while Dictionary<string,int> fails
			// because Int32 lives in System, not in System.Collections.Generic.
			if (type.IsArray) return IsAllowed(type.GetElementType());
			if (type == typeof(string)) return true;
			if (type.Assembly != typeof(object).Assembly || type.Namespace != "System.Collections.Generic") return false;
			
			if (type.IsGenericType)
			{
				foreach (Type argument in type.GetGenericArguments())
				{
					if (!IsAllowed(argument)) return false;
				}
			}
			
			return true;
		}
	}
	
	// Storage service
	
	public bool HasValue(string name)
	{
		return storage.ContainsKey(name);
	}
	
	public string GetValue(string name)
	{
		string value;
		// A missing key yields null.
		storage.TryGetValue(name, out value);
		return value;
	}
	
	public void SetValue(string name, string value)
	{
		storage[name] = value;
	}
	
	// Translation service
	
	// http://partner.steamgames.com/documentation/localization#10
	private static Dictionary<string, string> languageNameToISO639 = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
		{ "Arabic", "ar" },
		{ "Bulgarian", "bg" },
		{ "Chinese", "zh" },
		{ "Czech", "cs" },
		{ "Danish", "da" },
		{ "Dutch", "nl" },
		{ "English", "en" },
		{ "Finnish", "fi" },
		{ "French", "fr" },
		{ "German", "de" },
		{ "Greek", "el" },
		{ "Hungarian", "hu" },
		{ "Italian", "it" },
		{ "Japanese", "ja" },
		{ "Koreana", "ko" },
		{ "Norwegian", "no" },
		{ "Polish", "pl" },
		{ "Portuguese", "pt" },
		{ "Brazilian", "pt-br" },
		{ "Romanian", "ro" },
		{ "Russian", "ru" },
		{ "schinese", "zh-hans" },
		{ "Spanish", "es" },
		{ "Swedish", "sv" },
		{ "Thai", "th" },
		{ "tchinese", "zh-hant" },
		{ "Turkish", "tr" },
		{ "Ukrainian", "uk" },
	};
	
	public string GetDefaultLanguage()
	{
		string iso639;
		// The lookup ignores case. An unlisted language name returns und.
		if (languageNameToISO639.TryGetValue(SteamApps.GetCurrentGameLanguage(), out iso639))
		{
			return iso639;
		}
		
		return "und";
	}
}
