/*
 * Each frame, rotates by uuu's local rotation quaternion x, y and z components taken as degrees,
 * each at most one.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class gl : MonoBehaviour
{
    public Transform uuu;
    public void Update()
    {
        transform.Rotate(uuu.transform.localRotation.x, uuu.transform.localRotation.y, uuu.transform.localRotation.z);
    }
}
