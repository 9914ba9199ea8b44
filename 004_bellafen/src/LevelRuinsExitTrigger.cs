/*
 * Watches three NPC references each frame. Once npc2 or npc3 is gone it destroys the npc1Stopper
 * object, and once all three are gone it runs the trigger actions a single time. The coroutine
 * enables, disables and broadcasts Activate right away, enables enableWithDelay after delay
 * seconds, and then removes this component.
 */
using UnityEngine;
using System.Collections;

public class LevelRuinsExitTrigger : MonoBehaviour
{
    [Header("Ingredients")]
    public WightCore npc1;
    public WightCore npc2;
    public WightCore npc3;

    public GameObject npc1Stopper;

    // Actions
    [Header("Actions")]
    public GameObject enable;
    public GameObject enableWithDelay;
    public float delay;
    public GameObject disable;
    public GameObject activate;

    protected bool triggered;

    protected void Update()
    {
        // Unity's null check counts a destroyed WightCore as null, so this runs as soon as either
        // NPC is destroyed. Clearing the field afterwards stops repeated Destroy calls.
        if (npc2 == null || npc3 == null) {
            if (npc1Stopper != null) {
                Destroy(npc1Stopper);
                npc1Stopper = null;
            }
        }

        if (!triggered && npc1 == null && npc2 == null && npc3 == null) {
            // Setting triggered before starting the coroutine keeps later frames from starting a
            // second run while it waits out the delay.
            triggered = true;
            StartCoroutine(TriggerCorutine());
        }
    }

    protected IEnumerator TriggerCorutine()
    {
        // Update that we have triggered.
        triggered = true;

        // Open up?
        if (enable != null) {
            enable.SetActive(true);
        }

        // Close down?
        if (disable != null) {
            disable.SetActive(false);
        }

        // Enable targeting so TargetWight can do its thing.
        if (activate != null) {
            activate.BroadcastMessage("Activate", SendMessageOptions.DontRequireReceiver);
        }

        // Create enemy!
        if (enableWithDelay != null) {
            // When enableWithDelay is null there is no wait, and the component is removed in the
            // same frame.
            yield return new WaitForSeconds(delay);
            enableWithDelay.SetActive(true);
        }

        // Remove trigger piece.
        Destroy(this);
    }
}
