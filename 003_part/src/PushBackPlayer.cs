/*
 * While myWight stays in the trigger, pushes it along x by forceBack each physics step and logs
 * every push; a negative forceBack pushes toward -x.
 */
using System;
using UnityEngine;

[Serializable]
public class PushBackPlayer : MonoBehaviour
{
    public GameObject myWight;
    public float forceBack;

    public PushBackPlayer()
    {
    }

    public virtual void OnTriggerStay(Collider other)
    {
        if (other.gameObject == myWight)
        {
            Debug.Log("here comes a wight");
            other.attachedRigidbody.AddForce(forceBack, 0, 0);
        }
    }

    public virtual void Main()
    {
    }
}
