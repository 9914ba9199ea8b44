/*
 * Fades an AudioSource's volume in and out against the audio DSP clock. ScheduleFade stores the
 * times, cancels any earlier fade by bumping coroutineId and stopping the tween on fadeVolume,
 * then starts FadeCoroutine. FadeCoroutine waits for each start time and tweens fadeVolume by
 * name, while ApplyVolume pushes the combined volume to the source on each tween update.
 */
using System.Collections;
using UnityEngine;
using Bellafen.Tweener;

public class SoundFade : MonoBehaviour, ISoundFade
{
    protected double fadeIn;
    protected double fadeOut;

    protected double startTime;
    protected double endTime;
    
    protected AudioSource source;
    
    /// <summary>
    /// Generation counter: a coroutine that finds a different value after one of its waits exits,
    /// so only the latest schedule keeps running.
    /// </summary>
    protected uint coroutineId = 0;

    protected float volume = 1;
    protected float externalFadeVolume = 1;
    protected float fadeVolume = 1;

    public void ScheduleFade(double startTime, double fadeIn, double endTime, double fadeOut)
    {
        this.startTime = startTime;
        this.fadeIn = fadeIn;
        this.endTime = endTime;
        this.fadeOut = fadeOut;
    
        coroutineId++;
        Animate.Stop(this, "fadeVolume");

        // With no fade at either end, the sound plays at full fade volume at once; otherwise it
        // starts silent.
        if (fadeIn + fadeOut > 0) {

            fadeVolume = 0;
            ApplyVolume();
            
            StartCoroutine(FadeCoroutine());
        
        } else {

            fadeVolume = 1;
            ApplyVolume();

        }
    }
    
    public void StopFade()
    {
        coroutineId++;
        Animate.Stop(this, "fadeVolume");
    }
    
    public void SetVolume(float newVolume, float newFadeVolume)
    {
        volume = newVolume;
        externalFadeVolume = newFadeVolume;
        
        ApplyVolume();
    }
    
    protected void Awake()
    {
        source = GetComponent<AudioSource>();
    }
    
    protected void ApplyVolume()
    {
        // fadeVolume and externalFadeVolume are multiplied before SoundSourceBase.FadeVolume maps
        // them, and this needs Awake to have set source.
        source.volume = volume * SoundSourceBase.FadeVolume(fadeVolume * externalFadeVolume);
    }
    
    protected IEnumerator FadeCoroutine()
    {
        uint myId = coroutineId;
    
        if (fadeIn > 0) {
        
            if (AudioSettings.dspTime < startTime) {
                yield return Wait.ForSeconds((float)(startTime - AudioSettings.dspTime));
                if (myId != coroutineId) yield break;
            }
        
            Animate.To(this, (float)fadeIn, "fadeVolume", 1f)
                .Timing(TweenTiming.Menu)
                .Ease(Easing.Linear)
                .OnUpdate((sender, args) => { ApplyVolume(); })
                .Validate(false);
        
        } else {
        
            fadeVolume = 1;
            ApplyVolume();
            
        }
        
        if (fadeOut > 0) {
            
            // For example, endTime 10 and fadeOut 2 start the fade-out at DSP time 8; this wait
            // begins right after the fade-in tween starts, not when it ends.
            double fadeOutStart = endTime - fadeOut;
            
            if (AudioSettings.dspTime < fadeOutStart) {
                yield return Wait.ForSeconds((float)(fadeOutStart - AudioSettings.dspTime));
                if (myId != coroutineId) yield break;
            }
        
            Animate.To(this, (float)fadeOut, "fadeVolume", 0f)
                .Timing(TweenTiming.Menu)
                .Ease(Easing.Linear)
                .OnUpdate((sender, args) => { ApplyVolume(); })
                .Validate(false);
        
        }
    }
}
