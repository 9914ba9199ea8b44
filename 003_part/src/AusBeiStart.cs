/*
 * Destroys its own game object as soon as Start runs.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class AusBeiStart : MonoBehaviour
{
    public void Start() { Destroy(gameObject); }
}
