using System;

/// <summary>
/// Raised by SoundSourceBase.StartedPlaying when a source starts an item.
/// </summary>
public class StartedPlayingEventArgs : EventArgs
{
    public SoundDef Sound { get; private set; }
    public SoundDef.SoundItem Item { get; private set; }
    public float Volume { get; private set; }
    public float Pitch { get; private set; }

    public StartedPlayingEventArgs(SoundDef sound, SoundDef.SoundItem item, float volume, float pitch)
    {
        Sound = sound;
        Item = item;
        Volume = volume;
        Pitch = pitch;
    }
}
