/*
 * Flaps head around its local z axis using real time, so a zero timeScale does not stop it.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class Wings : MonoBehaviour
{
    public GameObject head;
    public void Start()
    {
    }
    public void Update()
    {
    }
    public void LateUpdate()
    {
        // The swing reaches about 47.7 degrees either way, with one cycle every 0.063 seconds.
        float yaw = Mathf.Sin(Time.realtimeSinceStartup / 0.01f) / Mathf.PI * 150;
        float roll = 0;
        head.transform.localRotation = Quaternion.Euler(-25, roll, yaw);
    }
}
