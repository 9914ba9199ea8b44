/*
 * Lets hurts open a tree's collision: an accepted hurt type starts DeactivateTriger, which makes
 * ignoreCollsionWith's collider ignore this collider, and when resetCollisionWith enters the
 * trigger that collision is turned back on.
 */
using System;
using UnityEngine;

[Serializable]
public class DynamicTreeCollider : MonoBehaviour, IHurt
{
    public HurtType reactOnHurtType;
    public GameObject ignoreCollsionWith;
    public GameObject resetCollisionWith;

    public DynamicTreeCollider() => reactOnHurtType = HurtType.Melee | HurtType.Spike | HurtType.Nail | HurtType.NailUltra;

    public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
    {
        // Types that Hurt.Is matches against reactOnHurtType (melee, spike, nail and nail-ultra by
        // default) start the coroutine; the response is Nothing either way.
        if (Hurt.Is(reactOnHurtType, type))
        {
            StartCoroutine(DeactivateTriger());
        }
        return HurtResponse.Nothing;
    }

    public virtual System.Collections.IEnumerator DeactivateTriger()
    {
        if (ignoreCollsionWith)
        {
            Physics.IgnoreCollision(ignoreCollsionWith.collider, collider);
            yield return new WaitForSeconds(0.5f);
        }
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == resetCollisionWith)
        {
            // ignoreCollsionWith is read here without a check, so it must be set whenever
            // resetCollisionWith can enter.
            Physics.IgnoreCollision(ignoreCollsionWith.collider, collider, false);
        }
    }
}
