/*
 * Base component for achievements: it tracks whether the current level allows the achievement
 * (CanBeAchieved) and whether it has been earned (IsAchieved), and forwards a non-empty identifier
 * to the manager singleton. OnEnable and OnLevelWasLoaded recompute the level condition, and
 * OnDisable clears it. Subclasses react to changes through OnCanBeAchieved and call Achieved when
 * their own condition is met.
 */
using System;
using UnityEngine;

public class Achievement : MonoBehaviour
{
    // External settings.
    public string identifier;
    public string limitToLevel;

    // Achievement data.
    private bool _canBeAchieved;

    protected void Fail(string message, params object[] args)
    {
        enabled = false;
    }

    public bool CanBeAchieved
    {
        get { return _canBeAchieved; }
        set
        {
            // The early return makes OnCanBeAchieved run only on real changes, so subclasses that
            // register event consumers on true do not register twice.
            if (_canBeAchieved == value) {
                return;
            }

            _canBeAchieved = value;
            OnCanBeAchieved(_canBeAchieved);
        }
    }

    /// <summary>
    /// The level check is a case-insensitive substring match, so limitToLevel "Ruins" passes in a
    /// level named "levelruins02".
    /// </summary>
    protected virtual bool CheckConditions()
    {
        // If we don't limit ourselves to a level, we can always be achieved here.
        if (String.IsNullOrEmpty(limitToLevel)) {
            return true;
        }

        // Case-insensitive
        return Application.loadedLevelName.IndexOf(limitToLevel, StringComparison.OrdinalIgnoreCase) >= 0;
    }

    protected void UpdateConditions()
    {
        CanBeAchieved = CheckConditions();
    }

    public bool IsAchieved { get; private set; }

    public void Achieved()
    {
        if (IsAchieved) {
            return;
        }

        // IsAchieved is set before the checks below, so a call skipped for lack of an identifier,
        // enabled state or manager still counts as achieved and is never retried.
        IsAchieved = true;

        if (String.IsNullOrEmpty(identifier)) {
            return;
        }

        // To make sure the achievement mechanism does not break down.
        if (this == null || !enabled || !gameObject.activeInHierarchy) {
            return;            
        }
        if (AchievementManager.Instance == null) {
            return;
        }

        AchievementManager.Instance.Achieved(identifier);
    }

    protected virtual void OnCanBeAchieved(bool state) { }

    protected virtual void OnEnable()
    {
        UpdateConditions();
    }

    protected virtual void OnDisable()
    {
        CanBeAchieved = false;
    }

    protected virtual void OnLevelWasLoaded()
    {
        UpdateConditions();
    }
}
