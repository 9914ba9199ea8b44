/*
 * Pickup that applies restoreType through Hurt.Apply to a collider whose StrangeObject has Id
 * "Player", then destroys itself when destroyOnCollision is set.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class RestoreHealth : MonoBehaviour, IHurt
{
    public HurtType restoreType = (HurtType)134226828;
    public bool destroyOnCollision = true;
    public void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<StrangeObject>() && other.GetComponent<StrangeObject>().Id == "Player") {
            Hurt.Apply(this, other.gameObject, restoreType);
            if (destroyOnCollision) Destroy(gameObject);
        }
    }
    /// <summary>
    /// Answers any hurt with a default HurtResponse and changes nothing.
    /// </summary>
    public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
    {
        return new HurtResponse();
    }
}
