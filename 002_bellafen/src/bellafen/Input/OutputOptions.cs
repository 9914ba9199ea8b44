using System;

namespace bellafen.Input {

/// <summary>
/// Options how an output's value is read and whether reading it marks the output "used".
/// 
/// The value options (<see cref="Raw"/>, <see cref="IgnoreUsage"/>) change what is read,
/// the usage options (the Use... flags) mark the output used when it reads as active.
/// </summary>
[Flags]
public enum OutputOptions {
    /// <summary>Processed value; a used output reads as inactive.</summary>
    Default = 0,
    /// <summary>Read the raw value, before dead zone, cutoff and easing.</summary>
    Raw = 1 << 0,
    /// <summary>Read the value even when the output is used.</summary>
    IgnoreUsage = 1 << 1,
    /// <summary>Mark the output used until the end of the frame.</summary>
    UseUntilEndOfFrame = 1 << 2,
    /// <summary>Mark the output used until it is released.</summary>
    UseUntilRelease = 1 << 3,
    /// <summary>Mark the output used until release, so a press reads true once (a key down).</summary>
    UseKeyDown = 1 << 4 | UseUntilRelease,
    /// <summary>Delay the usage by one frame, so the output still reads active in this frame.</summary>
    UseAtEndOfFrame = 1 << 5,
    /// <summary>Linear outputs and groups read the processed value even where <see cref="Raw"/> is given.</summary>
    IgnoreRaw = 1 << 6,
    /// <summary>Linear outputs read their target value at once instead of easing towards it.</summary>
    NoInitialDelay = 1 << 7,
}

}
