/*
 * Makes two eyes blink by hiding their renderers for the last 0.3 seconds before the counter
 * reaches timer. When the counter reaches timer, OpenEyes shows the eyes again and restarts the
 * counter at a random point.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class EyeController : MonoBehaviour
{
    public Transform auge1;
    public Transform auge2;
    public int timer = 10;
    private float zaehler;
    public void Start()
    {
        if (auge1 == null) auge1 = transform.Find("Eye1");
        if (auge2 == null) auge2 = transform.Find("Eye2");
        OpenEyes();
    }
    public void Update()
    {
        if (zaehler > timer) return;
        zaehler += 1 * Time.deltaTime;
        if (zaehler >= timer - 0.3f) CloseEyes();
        if (zaehler >= timer) OpenEyes();
    }
    public void CloseEyes()
    {
        auge1.renderer.enabled = false;
        auge2.renderer.enabled = false;
    }
    public void OpenEyes()
    {
        auge1.renderer.enabled = true;
        auge2.renderer.enabled = true;
        // Restarting between -0.2 and timer - 0.2 makes the next blink come after 0.2 to timer +
        // 0.2 seconds.
        zaehler = UnityEngine.Random.value * timer - 0.2f;
    }
}
