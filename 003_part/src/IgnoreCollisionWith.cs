/*
 * On every enable, hands this object and ignoreMe, or each enabled collider under ignoreMe when
 * recursive is set, to IgnoreCollision.For with Mathf.Infinity. Nothing happens while ignoreMe is
 * unset or inactive in the hierarchy.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class IgnoreCollisionWith : MonoBehaviour
{
    public Transform ignoreMe;
    public bool recursive;
    public void OnEnable() { Ignore(); }
    public void Ignore()
    {
        if (ignoreMe == null || !ignoreMe.gameObject.activeInHierarchy) return;
        Collider[] colliders;
        if (recursive)
        {
            colliders = ignoreMe.GetComponentsInChildren<Collider>();
            foreach (var col in colliders) if (col.enabled) IgnoreCollision.For(col.gameObject, gameObject, Mathf.Infinity);
        }
        else IgnoreCollision.For(ignoreMe.gameObject, gameObject, Mathf.Infinity);
    }
}
