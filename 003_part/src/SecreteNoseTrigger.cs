/*
 * Shows target's renderer while an object that Relations.Is tags as player is inside this trigger,
 * and hides it again when such an object leaves.
 */
using System;
using UnityEngine;

[Serializable]
public class SecreteNoseTrigger : MonoBehaviour
{
    public GameObject target;

    public SecreteNoseTrigger()
    {
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        if (Relations.Is(other.gameObject, "player"))
        {
            target.renderer.enabled = true;
        }
    }

    public virtual void OnTriggerExit(Collider other)
    {
        if (Relations.Is(other.gameObject, "player"))
        {
            target.renderer.enabled = false;
        }
    }

    public virtual void Main()
    {
    }
}
