/*
 * Turns particle emission on while the hero is near and off once it moves away, with awake
 * recording the current state so each switch happens only once per crossing.
 */
using System;
using UnityEngine;

[Serializable]
public class AwakeningEye : MonoBehaviour
{
    public GameObject hero;
    public bool awake;
    public float wakeUpDistance;

    public AwakeningEye() => wakeUpDistance = 5.1f;

    public virtual void Start()
    {
        if (hero == null)
        {
            // Update reads hero every frame, so the fallback object named Player must exist.
            hero = GameObject.Find("Player");
        }
    }

    public virtual void Update()
    {
        var isTrue = true;
        if (awake == false)
        {
            // Squared distance is compared with wakeUpDistance itself, so 5.1 means about 2.26
            // units.
            if (((transform.position - (hero.transform.position)).sqrMagnitude) <= wakeUpDistance)
            {
                WakeMeUp();
                return;
            }
        }
        if (awake == isTrue)
        {
            if (((transform.position - (hero.transform.position)).sqrMagnitude) > wakeUpDistance)
            {
                SleepNow();
                return;
            }
        }
    }

    public virtual void WakeMeUp()
    {
        awake = true;
        particleEmitter.emit = true;
    }

    public virtual void SleepNow()
    {
        awake = false;
        particleEmitter.emit = false;
    }

    public virtual void Main()
    {
    }
}
