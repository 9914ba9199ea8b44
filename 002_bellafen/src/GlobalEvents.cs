/*
 * Static registry that pairs each GlobalEventTypes member with an event name string and with the
 * EventArgs type its publication expects. It also owns one shared EventBus. The static constructor
 * builds both dictionaries and the bus before any member of the class is first used. Callers can
 * pass the mapped name and type to the untyped EventBus.Consume, which creates the publication for
 * that args type.
 */
using System;
using System.Collections.Generic;

public class GlobalEvents
{
    // Mapping from the enum to the event name
    public static readonly Dictionary<GlobalEventTypes, string> typeMapping;
    // Mapping from the enum to expected EventArgs type
    public static readonly Dictionary<GlobalEventTypes, Type> argsTypeMapping;

    // Declaring events for eaiser no-mistakes
    public const string GAME_OVER = "GAME_OVER";

    public const string GAME_WON = "GAME_WON";

    /// <summary>
    /// This event and the two level events that follow all map to LoadLevelEventArgs.
    /// </summary>
    public const string WILL_LOAD_LEVEL = "WILL_LOAD_LEVEL";

    public const string LOAD_LEVEL = "LOAD_LEVEL";

    public const string HAS_LOADED_LEVEL = "HAS_LOADED_LEVEL";

    /// <summary>
    /// The three hitpoint events all map to HitpointsEventArgs.
    /// </summary>
    public const string HITPOINTS_DEPLETED = "HITPOINTS_DEPLETED";

    public const string HITPOINTS_DECREASED = "HITPOINTS_DECREASED";

    public const string HITPOINTS_INCREASED = "HITPOINTS_INCREASED";

    public const string STATE_CHANGED = "STATE_CHANGED";

    /// <summary>
    /// Mapped to plain EventArgs, so its publication accepts any EventArgs.
    /// </summary>
    public const string EXECUTE_ACTION = "EXECUTE_ACTION";
    
    public const string TARGET_SIGNAL = "TARGET_SIGNAL";

    public const string TARGET_UPDATE = "TARGET_UPDATE";

    public const string CAMERA_TARGET = "CAMERA_TARGET";

    public const string CAMERA_LOOKAHEAD = "CAMERA_LOOKAHEAD";

    public const string ACHIEVED = "ACHIEVED";

    // Construct mappings
    static GlobalEvents()
    {
        // Dictionary.Add throws on a duplicate key, so each enum member may appear only once. Any
        // member left out here makes an indexer lookup throw KeyNotFoundException.
        typeMapping = new Dictionary<GlobalEventTypes, string>();
        typeMapping.Add(GlobalEventTypes.GameOver, GAME_OVER);
        typeMapping.Add(GlobalEventTypes.GameWon, GAME_WON);
        typeMapping.Add(GlobalEventTypes.LoadLevel, LOAD_LEVEL);
        typeMapping.Add(GlobalEventTypes.WillLoadLevel, WILL_LOAD_LEVEL);
        typeMapping.Add(GlobalEventTypes.HasLoadedLevel, HAS_LOADED_LEVEL);
        typeMapping.Add(GlobalEventTypes.HitpointsDepleted, HITPOINTS_DEPLETED);
        typeMapping.Add(GlobalEventTypes.HitpointsDecreased, HITPOINTS_DECREASED);
        typeMapping.Add(GlobalEventTypes.HitpointsIncreased, HITPOINTS_INCREASED);
        typeMapping.Add(GlobalEventTypes.StateChanged, STATE_CHANGED);
        typeMapping.Add(GlobalEventTypes.ExecuteAction, EXECUTE_ACTION);
        typeMapping.Add(GlobalEventTypes.TargetSignal, TARGET_SIGNAL);
        typeMapping.Add(GlobalEventTypes.TargetUpdate, TARGET_UPDATE);
        typeMapping.Add(GlobalEventTypes.CameraTarget, CAMERA_TARGET);
        typeMapping.Add(GlobalEventTypes.CameraLookahead, CAMERA_LOOKAHEAD);
        typeMapping.Add(GlobalEventTypes.Achieved, ACHIEVED);

        // Each type chosen here becomes the T of the EventPublication<T> that the untyped
        // GetPublication creates. Firing that publication later with args of an unrelated type
        // throws "Fire: Invalid arguments type."
        argsTypeMapping = new Dictionary<GlobalEventTypes, Type>();
        argsTypeMapping.Add(GlobalEventTypes.GameOver, typeof(EventArgs));
        argsTypeMapping.Add(GlobalEventTypes.GameWon, typeof(EventArgs));
        argsTypeMapping.Add(GlobalEventTypes.LoadLevel, typeof(LoadLevelEventArgs));
        argsTypeMapping.Add(GlobalEventTypes.WillLoadLevel, typeof(LoadLevelEventArgs));
        argsTypeMapping.Add(GlobalEventTypes.HasLoadedLevel, typeof(LoadLevelEventArgs));
        argsTypeMapping.Add(GlobalEventTypes.HitpointsDepleted, typeof(HitpointsEventArgs));
        argsTypeMapping.Add(GlobalEventTypes.HitpointsDecreased, typeof(HitpointsEventArgs));
        argsTypeMapping.Add(GlobalEventTypes.HitpointsIncreased, typeof(HitpointsEventArgs));
        argsTypeMapping.Add(GlobalEventTypes.StateChanged, typeof(StateChangedEventArgs));
        argsTypeMapping.Add(GlobalEventTypes.ExecuteAction, typeof(EventArgs));
        argsTypeMapping.Add(GlobalEventTypes.TargetSignal, typeof(TargetSignalEventArgs));
        argsTypeMapping.Add(GlobalEventTypes.TargetUpdate, typeof(TargetUpdateEventArgs));
        argsTypeMapping.Add(GlobalEventTypes.CameraTarget, typeof(CameraTargetEventArgs));
        argsTypeMapping.Add(GlobalEventTypes.CameraLookahead, typeof(CameraLookaheadEventArgs));
        argsTypeMapping.Add(GlobalEventTypes.Achieved, typeof(AchievedEventArgs));

        // Created inside the static constructor, so Bus never returns null.
        _bus = new EventBus();
    }

    private static EventBus _bus;

    // Global event bus. Most of the time, you'll use this
    public static EventBus Bus
    {
        // There is no setter, so every caller shares this one bus.
        get { return _bus; }
    }
}
