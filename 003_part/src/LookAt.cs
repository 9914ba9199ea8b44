/*
 * Turns to face target in LateUpdate, but only while target is set and at most sichtradius units
 * away; otherwise the rotation stays as it is.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class LookAt : MonoBehaviour
{
    public Transform target;
    public int sichtradius = 30;
    public void LateUpdate()
    {
        if ((target))
            if ((target.position - transform.position).magnitude <= sichtradius)
                transform.LookAt(target);
    }
}
