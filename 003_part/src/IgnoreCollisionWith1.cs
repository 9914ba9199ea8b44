/*
 * Unity runs this OnCollisionEnter as a coroutine. For objects that Relations.Is marks "small", it
 * waits 0.4 seconds and then disables collisions between their collider and this one, so the first
 * contact still takes effect.
 */
using System;
using System.Collections;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class IgnoreCollisionWith1 : MonoBehaviour
{
    public Transform ignoreMe;
    public void Start()
    {
    }
    public System.Collections.IEnumerator OnCollisionEnter(Collision collision)
    {
        if (Relations.Is(collision.gameObject, "small"))
        {
            yield return new WaitForSeconds(0.4f);
            Physics.IgnoreCollision(collision.collider, collider);
        }
    }
}
