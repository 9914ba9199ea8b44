using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Fires its actions once a matching global event, collider entry or hurt arrives; with
/// triggerOnlyOnce the component removes itself afterwards.
/// </summary>
public class DoorTrigger : MonoBehaviour, IHurt
{
    public string triggerRelation = "NPC";

    public bool triggerOnEnter; // into the collider
    public HurtType triggerOnHurt;
    /// <summary>
    /// The value 666 serves as the "no event" marker; OnEnable and OnDisable skip bus registration
    /// while it is left unchanged.
    /// </summary>
    public GlobalEventTypes triggerOnEvent = (GlobalEventTypes)666;

    public bool triggerOnlyOnce = true;

    // Actions
    public GameObject enable;
    public GameObject enableWithDelay;
    public float delay;
    public GameObject disable;
    public GameObject activate;

    protected bool triggered;

    protected void OnEnable()
    {
        // Get notified when a global event occurs.
        if (triggerOnEvent != (GlobalEventTypes)666) {
            UpdateConsumers(true);
        }
    }

    protected void OnDisable()
    {
        // Stop receiving notifications of global events.
        if (triggerOnEvent != (GlobalEventTypes)666) {
            UpdateConsumers(false);
        }
    }

    /// <summary>
    /// Registration and removal must pair up, so OnEnable and OnDisable apply the same guard to
    /// triggerOnEvent.
    /// </summary>
    protected void UpdateConsumers(bool register)
    {
        GlobalEvents.Bus.Consume(GlobalEvents.typeMapping[triggerOnEvent], new EventHandler(OnEvent),
            GlobalEvents.argsTypeMapping[triggerOnEvent], register);
    }

    protected void OnEvent(System.Object sender, EventArgs args)
    {
        // Make sure sender has correct relation.
        MonoBehaviour mb = sender as MonoBehaviour;
        if (mb == null) {
            return;
        }

        // An empty relation accepts any MonoBehaviour sender; senders that are not MonoBehaviours
        // are always ignored.
        if (!String.IsNullOrEmpty(triggerRelation) && !mb.gameObject.Is(triggerRelation)) {
            return;
        }

        Trigger();
    }

    protected void OnTriggerEnter(Collider other)
    {
        // Filter by object being entered into collider.
        if (!triggerOnEnter || !other.gameObject.Is(triggerRelation)) {
            return;
        }

        Trigger();
    }

    // From interface IHurt.
    public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType)
    {
        // Filter by hurt type.
        if (!Hurt.Is(hurtType, triggerOnHurt)) {
            return HurtResponse.None;
        }

        // Trigger now! Heeello, Rapunzel! Let down your hair for me!
        Trigger();

        // Absorbed is returned only when the hurt type matches; any other hurt passes through with
        // None.
        return HurtResponse.Absorbed;
    }

    protected void Trigger()
    {
        // Check if triggging more than once is allowed.
        if (triggered && triggerOnlyOnce) {
            return;
        }

        // We're addictive.
        StartCoroutine(TriggerCorutine());
    }

    /// <summary>
    /// triggered is set before the first yield, so a second Trigger during the delay is rejected
    /// when triggerOnlyOnce is set.
    /// </summary>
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
            // The delayed object waits for the immediate actions to finish first; destroying this
            // component during the wait also stops the coroutine.
            yield return new WaitForSeconds(delay);
            enableWithDelay.SetActive(true);
        }

        // Remove trigger piece.
        if (triggerOnlyOnce) {
            // Only this component is destroyed, not its GameObject.
            Destroy(this);
        }
    }
}
