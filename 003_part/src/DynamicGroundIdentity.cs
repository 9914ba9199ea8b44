/*
 * Marks groundObject as rock ground: when this object's main texture has the matching name, its
 * Identity Id becomes RockGround; otherwise nothing changes.
 */
using System;
using UnityEngine;

[Serializable]
public class DynamicGroundIdentity : MonoBehaviour
{
    public GameObject groundObject;

    public DynamicGroundIdentity()
    {
    }

    public virtual void Start()
    {
        var texture = renderer.material.GetTexture("_MainTex");
        if (texture.name == "RockSplinter3Rock")
        {
            // groundObject needs an Identity component.
            groundObject.GetComponent<Identity>().Id = "RockGround";
        }
    }

    public virtual void Main()
    {
    }
}
