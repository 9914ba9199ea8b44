/*
 * Slowly sways head around z using real time.
 */
using System;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class gn : MonoBehaviour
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
        // With a cycle of about 6.28 seconds, the z angle swings between roughly 48.2 and 111.8
        // degrees.
        float yaw = Mathf.Cos(Time.realtimeSinceStartup / 1) / Mathf.PI * 100;
        head.transform.localRotation = Quaternion.Euler(180, -90, yaw + 80);
    }
}
