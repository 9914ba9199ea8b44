/*
 * Activates the children when a STATE_CHANGED event's current state is listed in states, and
 * deactivates them otherwise.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Activates child game objects in specific states.
/// </summary>
public class StatesComponent : WightComponent
{
    public string[] states;

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);
        events.Consume<StateChangedEventArgs>("STATE_CHANGED", StateChanged, register);
    }

    protected void StateChanged(object sender, StateChangedEventArgs args)
    {
        bool active;
        // An empty list keeps the children hidden in every state.
        if (states.Length == 0) {
            active = false;
        } else {
            active = states.Contains(args.currentState);
        }
        gameObject.SetChildrenActive(active);
    }
}
