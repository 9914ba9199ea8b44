/*
 * Runs a configured action whenever the wight's own event bus raises the chosen event type, which
 * the WightEvents tables map to an event name and an argument type.
 */
using UnityEngine;

public class EventBehavior : WightBehavior {

    public WightEventTypes listenFor;
    
    [WightAction]
    public string action;
    
    protected override void UpdateConsumers(bool register) {
        base.UpdateConsumers(register);

        events.Consume(WightEvents.typeMapping[listenFor], OnEvent, WightEvents.argsTypeMapping[listenFor], register);
    }

    public void OnEvent(object sender, System.EventArgs args) {
        if (!enabled) { return; }
        if (!string.IsNullOrEmpty(action)) {
            // Arguments that carry a non-null target pass it on to the action; other events run
            // the action without one.
            var iTargetArgs = args as ITargetEventArgs;
            if (iTargetArgs != null && iTargetArgs.Target != null) {
                Core.ExecuteAction(action, this, iTargetArgs.Target);
            } else {
                Core.ExecuteAction(action, this);
            }
        }
    }

}
