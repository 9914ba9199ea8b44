namespace bellafen.Input {

/// <summary>
/// Values an output falls back to when it leaves its own unset (the <see cref="Switch"/> board's).
/// </summary>
public interface IOutputDefaults {
    float BinaryCutoff { get; }
    float DeadZone { get; }
    float Sensitivity { get; }
    float Gravity { get; }
}

}
