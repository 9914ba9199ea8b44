/*
 * Hooks crash reporting and Unity Analytics into the game when a cloud id is set, and reports
 * launch, level start and level end events. Start restores the shared log callback, adds crash
 * reporting's Log method to it, and swaps the OutputToUnityLog consumer for
 * OutputErrorsAsException so errors reach the console as exceptions. It then registers as a
 * GameplayStats consumer. OnDeath stores the cause and x position of the last player death, and
 * OnLevelEnd attaches and clears them when a level ends by death.
 */
using UnityEngine;
using UnityEngine.CrashLog;
using UnityEngine.Cloud.Analytics;
using System.Collections.Generic;
using System.Linq;

public class UnityCloud : MonoBehaviour, IGameplayStatsConsumer
{
    public const string EVENT_LAUNCH = "feist.Launch";
    public const string EVENT_LEVEL_START = "feist.LevelStart";
    public const string EVENT_LEVEL_END = "feist.LevelEnd";
    
    public const string PROP_VERSION_NUMBER = "feist.Version";
    public const string PROP_LEVEL_NUMBER = "LevelNumber";
    public const string PROP_LEVEL_TIME = "LevelTime";
    public const string PROP_LEVEL_END_TRIGGER = "LevelEndTrigger";
    public const string PROP_DEATH_CAUSE = "DeathCause";
    public const string PROP_DEATH_X = "DeathPositionX";

    public string cloudId;

    public static UnityCloud Instance { get; protected set; }

    protected int levelIndex;
    protected string deathCause;
    protected float deathX = float.NaN;
    
    protected void Start()
    {
        // An empty cloud id leaves the component inert, and a second instance removes only this
        // component.
        if (string.IsNullOrEmpty(cloudId)) return;
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        
        transform.parent = Containers.Persistent.transform;
        Instance = this;

        CrashReporting.Init(cloudId, LevelManager.SharedInstance.FeistVersion, string.Empty);
        
        // Restore SharedLogCallback
        SharedLogCallback.Restore();
        
        // Pass SharedLogCallback to crash reporting.
        Application.LogCallback callback = ReflectionHelper.CreateDelegate<Application.LogCallback>(typeof(CrashReporting).Assembly, typeof(CrashReporting).FullName, "Log");
        // The crash reporting Log method is looked up by name through reflection. If it is not
        // found, nothing is added.
        if (callback != null)
        {
            SharedLogCallback.LogCallback += callback;
        }
        
        // Replace existing OutputToUnityLog consumer
        var outputToUnityLog = Log.GetConsumer<OutputToUnityLog>();
        if (outputToUnityLog != null)
        {
            Log.RemoveConsumer<OutputToUnityLog>();
        }
        
        var outputErrors = new OutputErrorsAsException();
        // Enabled state, log level, stack trace collection and IgnoreToString are copied so the
        // swap keeps the old console behaviour. Without an old consumer, the new one keeps its
        // defaults.
        if (outputToUnityLog != null)
        {
            // Take previous settings
            outputErrors.ConsumerEnabled = outputToUnityLog.ConsumerEnabled;
            outputErrors.LogLevel = outputToUnityLog.LogLevel;
            outputErrors.CollectStackTrace = outputToUnityLog.CollectStackTrace;
            outputErrors.IgnoreToString = outputToUnityLog.IgnoreToString;
        }
        
        Log.RegisterConsumer(outputErrors);

        // This will unfortunately override SharedLogCallback.LogCallback:
        // UnityEngine.Cloud.Analytics.PerformanceReporting.set_isEnabled
        UnityAnalytics.StartSDK(cloudId);
        
        // GameplayStats listener
        GameplayStats gameplayStats = GetComponent<GameplayStats>();
        if (gameplayStats == null)
        {
            // A GameplayStats component is added to this object if none exists, so the
            // registration below always has a target.
            gameplayStats = gameObject.AddComponent<GameplayStats>();
        }
        
        gameplayStats.RegisterConsumer(this);
        
        // Track
        Event(EVENT_LAUNCH, new Dictionary<string, object>()
        {
	        { PROP_VERSION_NUMBER, LevelManager.SharedInstance.FeistVersion }
        });
    }
    
    public void OnLevelStart(int index, string levelName)
    {
        levelIndex = index;
        
        // Index 3 is reported as Level3.
        Event(EVENT_LEVEL_START, new Dictionary<string, object>()
        {
	        { PROP_LEVEL_NUMBER, "Level" + index },
        });
    }
    
    public void OnLevelEnd(int index, string levelName, float levelTime, LoadLevelTrigger trigger, int deathCount)
    {
        if (trigger == LoadLevelTrigger.Restart)
        {
	        // Restarts send no event and keep any stored death data until a later level end by
	        // death.
	        return;
        }

        // The trigger is sent as its enum member name through the G format.
        var data = new Dictionary<string, object>()
        {
	        { PROP_LEVEL_NUMBER, "Level" + index },
	        { PROP_LEVEL_TIME, levelTime },
	        { PROP_LEVEL_END_TRIGGER, trigger.ToString("G") },
        };

        if (trigger == LoadLevelTrigger.Death)
        {
	        if (deathCause != null)
	        {
		        data[PROP_DEATH_CAUSE] = deathCause;
	        }
	        
	        // NaN marks that no player death has been recorded since the last report.
	        if (!float.IsNaN(deathX))
	        {
		        data[PROP_DEATH_X] = deathX;
	        }
	        
	        deathCause = null;
	        deathX = float.NaN;
        }
        
	Event(EVENT_LEVEL_END, data);
    }
    
    public void OnHurt(WightCore receiver, MonoBehaviour sender, HurtType type, int delta, Vector3 position)
    {
    }
    
    public void OnDeath(WightCore receiver, MonoBehaviour sender, HurtType type, int delta, Vector3 position)
    {
	    if (!receiver.gameObject.Is("Player"))
	    {
		    return;
	    }
	    
        // Only the sender's first raw identity is kept, and a later death overwrites an earlier
        // one before the report.
        deathCause = Relations.RawIdentitiesOf(sender.gameObject).FirstOrDefault();
        deathX = position.x;
    }
    
    private void Event(string eventName, IDictionary<string, object> eventData)
    {
	    // http://docs.unity3d.com/Documentation/Manual/UnityAnalyticsDataLimitations.html
	    var result = UnityAnalytics.CustomEvent(eventName, eventData);
	    // A failed event is logged as an error and not retried.
	    if (result != AnalyticsResult.Ok)
	    {
		    Debug.LogError("Failed to track analytics event " + eventName + ": " + result);
	    }
    }
}
