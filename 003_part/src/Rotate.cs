/*
 * Spins the object around its local axes at the three rates, in degrees per second.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class Rotate : MonoBehaviour
{
    public int xRotation;
    public int yRotation;
    public int zRotation;
    public void Update()
    {
        transform.Rotate(xRotation * Time.deltaTime, yRotation * Time.deltaTime, zRotation * Time.deltaTime);
    }
}
