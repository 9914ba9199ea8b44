/*
 * Logs the object's x Euler angle every frame.
 */
using System;
using UnityEngine;

[Serializable]
public class printFlyRotation : MonoBehaviour
{
    public printFlyRotation()
    {
    }

    public virtual void Update() => print(gameObject.transform.eulerAngles.x);

    public virtual void Main()
    {
    }
}
