/*
 * Starts the audio whenever the local z angle lies strictly between 359 and 360 degrees and the
 * audio is not already playing.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class SoundOnTorque : MonoBehaviour
{
    public float myRotation = 0.1f;
    public void Start()
    {
    }
    public void Update()
    {
        if (!(audio.isPlaying)) if (transform.localEulerAngles.z > 359) if (transform.localEulerAngles.z < 360) audio.Play();
    }
}
