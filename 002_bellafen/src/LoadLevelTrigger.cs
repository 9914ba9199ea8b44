/// <summary>
/// What caused a level load, as carried by LoadLevelEventArgs.
/// </summary>
public enum LoadLevelTrigger
{
    NewGame,
    ContinueGame,
    NextLevel,
    LoadNamed,
    RestartNamed,
    Restart,
    Quit,
    /// <summary>
    /// Read by UnityCloud only; LevelManager reloads after a death as Restart (keeping the
    /// savepoint), so it never gives Death.
    /// </summary>
    Death,
    /// <summary>
    /// The achievements' name for a finished level giving way to the next one: the NextLevel load.
    /// </summary>
    StartNew = NextLevel
}
