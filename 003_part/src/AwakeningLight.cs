/*
 * Fades a material's tint by the hero's distance. Update first wakes the light or puts it to
 * sleep, then moves lerp toward 1 or 0 and tints between colorSleeping and colorAwake. Start must
 * run before any fading, because it records the material's own tint as colorAwake before setting
 * it to colorSleeping.
 */
using System;
using UnityEngine;

[Serializable]
public class AwakeningLight : MonoBehaviour
{
    public GameObject hero;
    public bool awake;
    private float wakeUpDistance;
    public Color colorSleeping;
    public Color colorAwake;
    private Color colorActual;
    private float lerp;

    public AwakeningLight()
    {
        // This is compared with a squared distance, so 350 means about 18.7 units.
        wakeUpDistance = 350;
        colorSleeping = Color.black;
    }

    public virtual void Start()
    {
        if (hero == null)
        {
            hero = GameObject.Find("Player");
        }
        colorAwake = renderer.material.GetColor("_TintColor");
        renderer.material.SetColor("_TintColor", colorSleeping);
    }

    public virtual void Update()
    {
        {
            var isTrue = true;
            if (awake == false)
            {
                if (((transform.position - (hero.transform.position)).sqrMagnitude) <= wakeUpDistance)
                {
                    WakeMeUp();
                }
            }
            if (awake == isTrue)
            {
                if (((transform.position - (hero.transform.position)).sqrMagnitude) > wakeUpDistance)
                {
                    FallAsleep();
                }
            }
        }
        {
            var isTrue = true;
            if (awake == isTrue)
            {
                if (lerp < 1)
                {
                    // lerp moves 1 per second, so a full fade takes about a second. A small
                    // overshoot past 1 or below 0, such as 0.98 + 0.033 = 1.013, has no effect
                    // because Color.Lerp clamps its factor.
                    lerp += 1 * Time.deltaTime;
                    colorActual = Color.Lerp(colorSleeping, colorAwake, lerp);
                    renderer.material.SetColor("_TintColor", colorActual);
                }
            }
        }
        if (awake == false)
        {
            if (lerp > 0)
            {
                lerp -= 1 * Time.deltaTime;
                colorActual = Color.Lerp(colorSleeping, colorAwake, lerp);
                renderer.material.SetColor("_TintColor", colorActual);
            }
        }
    }

    public virtual void WakeMeUp() => awake = true;

    public virtual void FallAsleep() => awake = false;

    public virtual void Main()
    {
    }
}
