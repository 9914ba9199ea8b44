/*
 * Blends the material back and forth between two materials, and randomizes each instance's period
 * so copies drift apart.
 */
using System;
using UnityEngine;

[Serializable]
public class colorshift : MonoBehaviour
{
    public Material augenMaterial1;
    public Material augenMaterial2;
    public float duration;
    public GameObject secondaryObject;

    public colorshift() => duration = 1f;

    public virtual void Start() => duration = duration * UnityEngine.Random.Range(0.8f, 1.2f);

    public virtual void Update()
    {
        // PingPong divided by duration runs from 0 to 1 and back: with duration 1.1, time 1.65
        // gives 0.55 / 1.1 = 0.5.
        float dur = Mathf.PingPong(Time.time, duration) / duration;
        renderer.material.Lerp(augenMaterial1, augenMaterial2, dur);
        if (secondaryObject)
        {
            secondaryObject.renderer.material.Lerp(augenMaterial1, augenMaterial2, dur);
        }
    }

    public virtual void Main()
    {
    }
}
