/*
 * Each time this component is enabled, recentres staticCamera on its parent by zeroing its local x
 * and y and keeping local z.
 */
using System;
using UnityEngine;

[Serializable]
public class StaticCamerHolder : MonoBehaviour
{
    public GameObject staticCamera;

    public StaticCamerHolder()
    {
    }

    public virtual void OnEnable()
    {
        {
            // staticCamera must be assigned before the first enable, which comes before Start.
            var locPos = staticCamera.transform.localPosition;
            var newPosX = 0;
            locPos.x = newPosX;
            staticCamera.transform.localPosition = locPos;
        }
        {
            var locPos = staticCamera.transform.localPosition;
            var newPosY = 0;
            locPos.y = newPosY;
            staticCamera.transform.localPosition = locPos;
        }
    }

    public virtual void Update()
    {
    }

    public virtual void Main()
    {
    }
}
