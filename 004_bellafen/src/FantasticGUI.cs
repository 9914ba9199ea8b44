/*
 * Base for IMGUI overlays whose scale follows the screen height and whose tint can fade. OnGUI
 * reruns SetScale when the resolution changes. SetScale, enabling and language changes clear
 * guiInitialized, so the next OnGUI calls the overridable SetupGUI before drawing. A subclass that
 * calls base.OnGUI first draws with GUI.color and GUI.backgroundColor set to guiColor.
 */
using UnityEngine;
using System;

using Bellafen.Tweener;
using Bellafen.Tweener.Collections;
using Bellafen.Tweener.Core;
using Bellafen.Tweener.Plugins;

public class FantasticGUI : MonoBehaviour
{
    protected const float SCALE_FACTOR = 1.5f;
    protected const float MIN_SCALE = 0f;
    protected const float MAX_SCALE = 1f;
    protected const float MAX_SCALE_AT = 1200;
    protected const float MIN_SCALE_AT = 0f;
    
    protected bool guiInitialized;

    protected float guiScale = 1;
    private string lastResolution;

    protected Color guiColor = Color.white;
    
    /// <summary>
    /// Scale is SCALE_FACTOR times the screen height over MAX_SCALE_AT, clamped to 0..1: a screen
    /// 800 px high gives 1.5 * 0.667 = 1.0, and 1200 px or more gives 1.5. With no reported DPI and
    /// a screen larger than 2000x1500 the scale doubles, so 2560x1600 gives 3.0.
    /// </summary>
    private void SetScale()
    {
        float lastScale = guiScale;
        
        guiScale = SCALE_FACTOR;

        /** Force max scale at 1200 pixels height */
        float newScale = Mathf.Clamp01(Screen.height / MAX_SCALE_AT);


        guiScale *= MIN_SCALE + (1 * newScale);

        if(Screen.dpi == 0 && Screen.width > 2000 && Screen.height > 1500) {
            guiScale *= 2;
        }

        lastResolution = Screen.width + "x" + Screen.height;

        guiInitialized = false;
        
        if(guiScale != lastScale) {
            OnGUIScaleChanged();
        }
    }

    protected virtual void OnGUIScaleChanged()
    {

    }
    
    protected virtual void OnLanguageChanged(string language)
    {
        guiInitialized = false;
    }
    
    protected virtual void OnEnable()
    {
        guiInitialized = false;
        Translations.OnLanguageChanged += OnLanguageChanged;
    }
    
    protected virtual void OnDisable()
    {
        Translations.OnLanguageChanged -= OnLanguageChanged;
    }
    
    protected virtual void SetupGUI()
    {
        guiInitialized = true;
    }
    
    protected virtual void OnGUI()
    {
        // lastResolution starts null, so the first call always computes the scale.
        if(lastResolution != Screen.width + "x" + Screen.height) {
            SetScale();
        }

        if (!guiInitialized) {
            SetupGUI();
        }
        
        GUI.color = GUI.backgroundColor = guiColor;
    }

    /// <summary>
    /// Both fades target the field by the name "guiColor". With no positive duration the color is
    /// set at once, onComplete runs synchronously and null is returned.
    /// </summary>
    protected ITween FadeIn(float duration, Action onComplete = null)
    {
        if (duration > 0) {
            guiColor = new Color(1, 1, 1, 0);
            return Animate.To(this, duration, "guiColor", Color.white).Ease(Easing.Linear).Timing(TweenTiming.Update | TweenTiming.UnscaledTime)
                .OnComplete((sender, e) => {
                    if (onComplete != null) onComplete();
                });
        } else {
            guiColor = Color.white;
            if (onComplete != null) onComplete();
            return null;
        }
    }
    
    /// <summary>
    /// Fades from the current guiColor, not from white.
    /// </summary>
    protected ITween FadeOut(float duration, Action onComplete = null)
    {
        if (duration > 0) {
            return Animate.To(this, duration, "guiColor", new Color(1, 1, 1, 0)).Ease(Easing.Linear).Timing(TweenTiming.Update | TweenTiming.UnscaledTime)
                .OnComplete((sender, e) => {
                    if (onComplete != null) onComplete();
                });
        } else {
            guiColor = new Color(1, 1, 1, 0);
            if (onComplete != null) onComplete();
            return null;
        }
    }
}
