/*
 * Shortens the trail behind myParent as it speeds up.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class DynamicTrail : MonoBehaviour
{
    public Transform myParent;
    public float myLength = 0.5f;
    public TrailRenderer myTime;
    public void Start()
    {
        myTime = GetComponent<TrailRenderer>();
    }
    public void Update()
    {
        if (!myParent) return;
        if (!myParent.rigidbody) return;
        // Trail time is 6 divided by the summed absolute x and y speeds, capped at 0.3. For
        // example, speed 30 gives 0.2, while speed 10 gives 0.59, which is capped to 0.3.
        myLength = 6 / (Mathf.Abs(myParent.rigidbody.velocity.x) + Mathf.Abs(myParent.rigidbody.velocity.y) + 0.1f);
        if (myLength < 0.3f) myTime.time = myLength;
        else myTime.time = 0.3f;
    }
}
