/*
 * Raises or fades this object's audio volume with its spin and its tilt.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class go : MonoBehaviour
{
    public float maximalVolume = 0.5f;
    public float volumeFactor = 0.3f;
    public float tolerance = 0.1f;
    public float rotationMin = 15.1f;
    public float rotationMax = 340.1f;
    public void Update()
    {
        // Volume rises by 0.1 in a frame only while it is below maximalVolume, below angular speed
        // times volumeFactor minus tolerance, and the z angle is within 15.1 degrees of upright.
        // For example, a speed of 2 gives a limit of 0.5, so 0.3 rises to 0.4.
        if (!(audio.volume >= maximalVolume)) if (!(audio.volume >= rigidbody.angularVelocity.magnitude * volumeFactor - tolerance)) if (transform.localEulerAngles.z < rotationMin
                    || transform.localEulerAngles.z > rotationMax) { audio.volume = audio.volume + 0.1f; return; }
        // Otherwise the volume fades by 0.01 per frame, down to zero.
        if (audio.volume > 0) audio.volume = audio.volume - 0.01f;
        else audio.volume = 0;
    }
}
