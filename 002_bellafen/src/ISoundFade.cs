/// <summary>
/// Fades one AudioSource of a SoundSource on the audio clock: a fade in from the scheduled start
/// and a fade out ending at the scheduled end, times in AudioSettings.dspTime.
/// </summary>
public interface ISoundFade
{
    void ScheduleFade(double startTime, double fadeIn, double endTime, double fadeOut);
    void StopFade();
    /// <summary>
    /// The source's volume and the outer fade level (0 to 1) that the scheduled fade multiplies.
    /// </summary>
    void SetVolume(float newVolume, float newFadeVolume);
}
