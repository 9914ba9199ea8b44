/// <summary>
/// The global events, named to the bus through GlobalEvents.typeMapping. The value 666 is kept
/// free: DoorTrigger uses it for no event.
/// </summary>
public enum GlobalEventTypes
{
    GameOver,
    GameWon,
    LoadLevel,
    WillLoadLevel,
    HasLoadedLevel,
    HitpointsDepleted,
    HitpointsDecreased,
    HitpointsIncreased,
    StateChanged,
    ExecuteAction,
    TargetSignal,
    TargetUpdate,
    CameraTarget,
    CameraLookahead,
    Achieved
}
