using UnityEngine;

/// <summary>
/// Only one handler is forwarded at a time; assigning LogCallback replaces any earlier one.
/// </summary>
public static class SharedLogCallback {
    /// <summary>
    /// Set to null in Awake of any script that registers the log callback, for clean-up.
    /// </summary>
    public static Application.LogCallback LogCallback;

    /// <summary>
    /// Registering in the static constructor hooks Unity's log as soon as the class is first
    /// touched.
    /// </summary>
    static SharedLogCallback() {
        Restore();
    }

    /// <summary>
    /// Only needed when reloading all scripts but not awaking all those GameObject.
    /// </summary>
    public static void Restore() {
        Application.RegisterLogCallback(UnityLogCallback);
    }

    /// <summary>
    /// Exists so Unity keeps a stable callback while the forwarded handler can change or be null.
    /// </summary>
    private static void UnityLogCallback(string message, string trace, LogType type) {
        if (LogCallback != null) {
            LogCallback(message, trace, type);
        }
    }
}
