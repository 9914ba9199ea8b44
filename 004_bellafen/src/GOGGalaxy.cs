/*
 * Connects the game to the Galaxy SDK so achievements can be unlocked through IAchieve. Start
 * initializes the SDK with clientId and secret, creates three listeners that forward SDK callbacks
 * to C# events, and signs in. A successful sign-in requests the user's stats, and their arrival
 * sets IsReady and registers this service with AchievementManager. Achieved and ResetAchievements
 * only mark storeStats; Update pumps ProcessData every frame and then uploads once per request.
 * OnDestroy disposes the listeners and shuts the SDK down, but only after a successful Init.
 */
using System;
using UnityEngine;
using Galaxy.Api;

public class GOGGalaxy : MonoBehaviour, IAchieve
{
	/// <summary>
	/// Each listener calls Register in its constructor and Unregister in Dispose, so callbacks
	/// reach it only between construction in Start and OnDestroy; an event fires only when
	/// something has subscribed to it.
	/// </summary>
	public class GalaxyAuthListener : IAuthListener
    {
        public event Action<IAuthListener.FailureReason> OnFailure;
        public event Action OnLost;
        public event Action OnSuccess;

        public GalaxyAuthListener()
        {
            Register();
        }

        /// <summary>
        /// Unregisters first so the SDK stops calling into the listener before the base object is
        /// released.
        /// </summary>
        public override void Dispose()
        {
            base.Unregister();
            base.Dispose();
        }

        public override void OnAuthFailure(IAuthListener.FailureReason reason)
        {
            if(OnFailure != null)
            {
                OnFailure(reason);
            }
        }

        public override void OnAuthLost()
        {
            if(OnLost != null)
            {
                OnLost();
            }
        }

        public override void OnAuthSuccess()
        {
            if(OnSuccess != null)
            {
                OnSuccess();
            }
        }
    }

	public class GalaxyUserStatsAndAchievementsRetrieveListener : IUserStatsAndAchievementsRetrieveListener
    {
		public event Action<GalaxyID, IUserStatsAndAchievementsRetrieveListener.FailureReason> OnFailure;
        public event Action<GalaxyID> OnSuccess;
        
        public GalaxyUserStatsAndAchievementsRetrieveListener()
        {
            Register();
        }

        public override void Dispose()
        {
            base.Unregister();
            base.Dispose();
        }

        public override void OnUserStatsAndAchievementsRetrieveFailure(GalaxyID userID, IUserStatsAndAchievementsRetrieveListener.FailureReason failureReason)
        {
            if(OnFailure != null)
            {
                OnFailure(userID, failureReason);
            }
        }
        public override void OnUserStatsAndAchievementsRetrieveSuccess(GalaxyID userID)
        {
            if(OnSuccess != null)
            {
                OnSuccess(userID);
            }
        }
    }

	public class GalaxyStatsAndAchievementsStoreListener : IStatsAndAchievementsStoreListener
    {
        public event Action<IStatsAndAchievementsStoreListener.FailureReason> OnFailure;
        public event Action OnSuccess;

        public GalaxyStatsAndAchievementsStoreListener()
        {
            Register();
        }

        public override void Dispose()
        {
            base.Unregister();
            base.Dispose();
        }

        public override void OnUserStatsAndAchievementsStoreFailure(IStatsAndAchievementsStoreListener.FailureReason failureReason)
        {
            if(OnFailure != null)
            {
                OnFailure(failureReason);
            }
        }

        public override void OnUserStatsAndAchievementsStoreSuccess()
        {
            if(OnSuccess != null)
            {
                OnSuccess();
            }
        }
    }

	/// <summary>
	/// Set only by the first component that passes the credential check in Start; later copies
	/// remove themselves.
	/// </summary>
	public static GOGGalaxy Instance	{ get; protected set; }

	public bool Initialized { get; protected set; }
	
	public string clientId;
	public string secret;
	
	public bool enableAchievements = true;

	/// <summary>
	/// Several achievements set within one frame lead to a single StoreStatsAndAchievements call in
	/// the next Update.
	/// </summary>
	protected bool storeStats;

	protected GalaxyAuthListener authListener;
    protected GalaxyUserStatsAndAchievementsRetrieveListener retrieveListener;
    protected GalaxyStatsAndAchievementsStoreListener storeListener;

	protected void Start()
	{
		// Without both credentials Initialized stays false, so Update, OnDestroy, Achieved and
		// ResetAchievements all do nothing.
		if(string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(secret)) {
			return;
		}

		// Destroy(this) removes only this component, not its GameObject.
		if(Instance != null && Instance != this)
		{
            // We already have an instance
			Destroy(this);
            return;
		}

        // Moves the object under the persistent container and marks it to survive level loads.
        transform.parent = Containers.Persistent.transform;

		Instance = this;
		DontDestroyOnLoad(gameObject);

		GalaxyInstance.Init(clientId, secret, false);

		if(!CheckError("IGalaxy.Init")) {
			return;
		}
		
		// Set before sign-in so that Update starts calling ProcessData, which delivers the
		// listener callbacks that sign-in depends on.
		Initialized = true;
		
		this.authListener = new GalaxyAuthListener();
        this.authListener.OnFailure += reason => {};

        // Losing auth clears IsReady, so achievements are ignored until a later auth success
        // retrieves stats again.
        this.authListener.OnLost += ()=> {
			IsReady = false;
		};

        this.authListener.OnSuccess += OnAuthSuccess;

        this.retrieveListener = new GalaxyUserStatsAndAchievementsRetrieveListener();
        this.retrieveListener.OnFailure += (userId, reason) => {};
        this.retrieveListener.OnSuccess += OnStatsRetrieved;

        this.storeListener = new GalaxyStatsAndAchievementsStoreListener();
        this.storeListener.OnFailure += (reason) => {};
		
		GalaxyInstance.User().SignIn();
		
		if(!CheckError("IUser.SignIn")) {
			return;
		}
	}

	protected void OnAuthSuccess()
	{
        // Stats are requested only when the user is actually logged on; the answer arrives through
        // retrieveListener in OnStatsRetrieved.
        bool isLoggedOn = GalaxyInstance.User().IsLoggedOn();
        if(!isLoggedOn) {
            return;
        }

		GalaxyInstance.Stats().RequestUserStatsAndAchievements();
		
		if(!CheckError("IStats.RequestUserStatsAndAchievements")) {
			return;
		}
	}

	protected void OnStatsRetrieved(GalaxyID userId)
	{
		IsReady = true;
		// If no AchievementManager exists at this moment, the service is not registered.
		if(AchievementManager.Instance != null) {
			AchievementManager.Instance.RegisterService(this);
		}
	}
	
	protected void Update()
	{
		if(!Initialized) {
			return;
		}
		
		GalaxyInstance.ProcessData();

		if(storeStats) {
			GalaxyInstance.Stats().StoreStatsAndAchievements();
			// On an error storeStats stays set, so the upload is retried on the next frame.
			if(!CheckError("IStats.StoreStatsAndAchievements")) {
				return;
			}
			
			storeStats = false;
		}
	}
	
	protected void OnDestroy()
	{
		if(!Initialized) {
			return;
		}
		
        this.authListener.Dispose();
        this.retrieveListener.Dispose();
        this.storeListener.Dispose();
        GalaxyInstance.Shutdown();
	}

	protected bool CheckError(string callName)
	{
		// Returns true only when the SDK reports no pending error; the error object is disposed by
		// the using block either way.
		using(var error = GalaxyInstance.GetError()) {
			if(error == null) {
				return true;
			}
			
			return false;
		}
	}
	
    public bool IsReady { get; protected set; }

    /// <summary>
    /// Sets the achievement in the SDK and defers the upload to the next Update; calls made before
    /// IsReady are dropped, not queued.
    /// </summary>
    public void Achieved(string identifier)
	{
		if(!Initialized || !IsReady) {
			return;
		}
		
		GalaxyInstance.Stats().SetAchievement(identifier);
		
		if(!CheckError("IStats.SetAchievement")) {
			return;
		}
		
		storeStats = true;
	}
	
	// Use for testing achievements
	public void ResetAchievements()
	{
		// Same ready check and deferred upload as Achieved.
		if(!Initialized || !IsReady) {
			return;
		}
		
		GalaxyInstance.Stats().ResetStatsAndAchievements();
		
		if(!CheckError("IStats.ResetStatsAndAchievements")) {
			return;
		}
		
		storeStats = true;
	}
}
