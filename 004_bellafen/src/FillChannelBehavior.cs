/*
 * Each physics tick, once every listed action channel is open, runs fillAction. A single closed
 * channel skips the tick, and an empty list runs it every tick.
 */
using UnityEngine;

public class FillChannelBehavior : WightBehavior {

    [WightAction]
    public string fillAction;

    public WightChannelType[] channels;

    [Helper]
    protected ActionHelper actions;
    
    public void FixedUpdate() {
        if (!IsLoaded) { return; }

        foreach (var item in channels) {
            if (!actions.IsChannelOpen(item)) {
                return;
            }
        }

        Core.ExecuteAction(fillAction, this);
    }

}
