/*
 * Flickers this renderer's material between two materials as a lightning flash at random
 * intervals. Time on the counter runs at half the real rate, so 0.1 on the counter equals 0.2
 * seconds.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class Lightning : MonoBehaviour
{
    private float timer;
    private int intervalMax = 5;
    public Material augenMaterial1;
    public Material augenMaterial2;
    public float lerp = 0.1f;
    public bool second = true;
    public void Update()
    {
        if (timer > intervalMax) return;
        timer += 0.5f * Time.deltaTime;
        // At intervalMax the flash ends and the counter drops by 5 to 25, to somewhere between -20
        // and 0, so the next flash, starting at 4.5, comes 9 to 49 seconds later.
        if (timer >= intervalMax)
        {
            LightningOff();
            timer = timer - (UnityEngine.Random.value * 20 + 5);
            second = true;
            return;
        }
        // Phases on the counter: 4.5 to 4.6 on, 4.6 to 4.9 off, and 4.9 to 5 on again, with lerp
        // rising by 0.15 per frame while a phase is on.
        if (timer >= intervalMax - 0.1f)
        {
            lerp += 0.15f;
            LightningOn();
            return;
        }
        if (timer >= intervalMax - 0.4f)
        {
            LightningOff();
            return;
        }
        if (timer >= intervalMax - 0.5f)
        {
            lerp += 0.15f;
            LightningOn();
        }
    }
    public void LightningOn()
    {
        renderer.material.Lerp(augenMaterial1, augenMaterial2, lerp);
        renderer.material.Lerp(augenMaterial1, augenMaterial2, lerp);
    }
    public void LightningOff()
    {
        lerp = 0;
        renderer.material.Lerp(augenMaterial1, augenMaterial2, lerp);
        renderer.material.Lerp(augenMaterial1, augenMaterial2, lerp);
    }
}
