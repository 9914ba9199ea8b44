/*
 * Runs a configured action when the global event bus raises the chosen global event type,
 * optionally only for one sender.
 */
using System;
using UnityEngine;

public class GlobalEventBehavior : WightBehavior {

    public GlobalEventTypes listenFor;
    public object onlyFrom;
    
    [WightAction]
    public string action;

    protected override void UpdateConsumers(bool register) {
        base.UpdateConsumers(register);

        GlobalEvents.Bus.Consume(GlobalEvents.typeMapping[listenFor], OnEvent, GlobalEvents.argsTypeMapping[listenFor], register);
    }
    
    public void OnEvent(object sender, System.EventArgs args) {
        // Unity's overloaded equality makes a destroyed component equal null, so a handler still
        // registered on the global bus returns here.
        if (this == null) { return; }
        
        if (!enabled) { return; }
        
        // The sender is matched by reference.
        if (onlyFrom != null && sender != onlyFrom) {
            return;
        }
        
        if (!string.IsNullOrEmpty(action)) {
            Core.ExecuteAction(action, this);
        }
    }

}
