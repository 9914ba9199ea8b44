/*
 * While ready is true, destroys this object once the player's x is no more than 5.5 units past its
 * own. Deactivate sets ready for ten seconds and must be started as a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class DeactivateDanger : MonoBehaviour
{
    public GameObject player;
    public bool ready;
    public void Start()
    {
    }
    public System.Collections.IEnumerator Deactivate()
    {
        ready = true;
        yield return new WaitForSeconds(10);
        ready = false;
    }
    public void Update()
    {
        if (ready) if (player.transform.position.x <= transform.position.x + 5.5f) Destroy(gameObject);
    }
}
