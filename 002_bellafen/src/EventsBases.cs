/*
 * Defines payloads for hitpoint and state events. HitpointsEventArgs carries the old and new
 * counts, and through its second constructor also carries the hurting sender and the HurtType.
 * StateChangedEventArgs exposes the previous and current state names as public fields.
 */
using System;
using UnityEngine;

// Provide several custom system events

public class HitpointsEventArgs : EventArgs
{
    /// <summary>
    /// This overload leaves HurtSender null and HurtType at the enum's zero value.
    /// </summary>
    public HitpointsEventArgs(int oldPoints, int newPoints)
    {
        OldHitpoints = oldPoints;
        NewHitpoints = newPoints;
    }
    
    public HitpointsEventArgs(int oldPoints, int newPoints, MonoBehaviour sender, HurtType type)
    {
        OldHitpoints = oldPoints;
        NewHitpoints = newPoints;
        HurtSender = sender;
        HurtType = type;
    }
    public int OldHitpoints { get; protected set; }

    public int NewHitpoints { get; protected set; }

    public MonoBehaviour HurtSender { get; protected set; }
    public HurtType HurtType { get; protected set; }
}

public class StateChangedEventArgs : EventArgs
{
    public string previousState;
    public string currentState;

    public StateChangedEventArgs(string previous, string current)
    {
        this.previousState = previous;
        this.currentState = current;
    }
}
