using System;

/// <summary>
/// Raised by a source's FinishedPlaying: Stopped when it was stopped rather than ending by itself,
/// FadeSkipped when the stop skipped the fade out.
/// </summary>
public class FinishedPlayingEventArgs : EventArgs
{
    public bool Stopped { get; private set; }
    public bool FadeSkipped { get; private set; }

    public FinishedPlayingEventArgs(bool stopped, bool fadeSkipped)
    {
        Stopped = stopped;
        FadeSkipped = fadeSkipped;
    }
}
