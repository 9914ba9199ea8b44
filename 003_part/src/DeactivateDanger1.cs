/*
 * When Deactivate runs as a coroutine, target is switched off and then switched back on after five
 * seconds of scaled game time.
 */
using System;
using System.Collections;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class DeactivateDanger1 : MonoBehaviour
{
    public GameObject player;
    public GameObject target;
    public bool ready;
    public void Start()
    {
    }
    public System.Collections.IEnumerator Deactivate()
    {
        target.SetActive(false);
        yield return new WaitForSeconds(5);
        target.SetActive(true);
    }
}
