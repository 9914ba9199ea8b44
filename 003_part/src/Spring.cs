/*
 * Switches a hinge joint's spring between an An setting and an Aus setting. Activate and
 * Deactivate work only while ready is true and activated holds the opposite state. Each one clears
 * ready, flips activated and applies its settings, then restores ready after
 * timeToreadyToBeDestroyed seconds, so a second switch within that time is ignored. Hurts received
 * through ReceiveHurt can start Deactivate.
 */
using System;
using System.Collections;
using UnityEngine;
#pragma warning disable 109

[Serializable]
public class Spring : MonoBehaviour, IHurt
{
    public bool open = true;
    public bool federBeiAus;
    public int federpositionAus;
    public int federkraftAus;
    public int federdamperAus;
    public bool federBeiAn;
    public int federpositionAn;
    public int federkraftAn;
    public int federdamperAn;
    public bool deactiveYourself;
    public float deactiveYourselfAfter;
    public bool ready;
    public bool activated;
    /// <summary>
    /// Lockout time, in seconds, between two switches.
    /// </summary>
    private float timeToreadyToBeDestroyed = 1.5f;
    public bool deactivateByAnyHurt;
    public HurtType deactivateByHurtType = (HurtType)1051676;
    public HurtType ignoreHurtType = (HurtType)1051776;
    public void Start()
    {
        // Start sets activated itself before calling Deactivate or Activate, so only a ready value
        // of true set beforehand lets the call take effect.
        if (open) { activated = true; StartCoroutine(Deactivate()); }
        else { activated = false; StartCoroutine(Activate()); }
    }
    public System.Collections.IEnumerator Activate()
    {
        if (ready && activated == false)
        {
            ready = false;
            activated = true;
            // With federBeiAn false the spring is switched off and its values are left as they
            // were.
            hingeJoint.useSpring = federBeiAn;
            if (hingeJoint.useSpring)
            {
                // JointSpring is a struct, so each field is changed on a copy and written back.
                var hingeSpring = hingeJoint.spring; hingeSpring.targetPosition = federpositionAn; hingeJoint.spring = hingeSpring;
                var hingeSpring01 = hingeJoint.spring; hingeSpring01.spring = federkraftAn; hingeJoint.spring = hingeSpring01;
                var hingeSpring02 = hingeJoint.spring; hingeSpring02.damper = federdamperAn; hingeJoint.spring = hingeSpring02;
            }
            yield return new WaitForSeconds(timeToreadyToBeDestroyed);
            ready = true;
        }
    }
    public System.Collections.IEnumerator Deactivate()
    {
        if (ready && activated == true)
        {
            ready = false;
            activated = false;
            hingeJoint.useSpring = federBeiAus;
            if (hingeJoint.useSpring)
            {
                var hingeSpring = hingeJoint.spring; hingeSpring.targetPosition = federpositionAus; hingeJoint.spring = hingeSpring;
                var hingeSpring01 = hingeJoint.spring; hingeSpring01.spring = federkraftAus; hingeJoint.spring = hingeSpring01;
                var hingeSpring02 = hingeJoint.spring; hingeSpring02.damper = federdamperAus; hingeJoint.spring = hingeSpring02;
            }
            yield return new WaitForSeconds(timeToreadyToBeDestroyed);
            ready = true;
        }
    }
    public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType)
    {
        // The && binds first, so a hurt equal to deactivateByHurtType deactivates even when
        // deactivateByAnyHurt is false or the type equals ignoreHurtType.
        if (deactivateByAnyHurt && (hurtType != ignoreHurtType) || (hurtType == deactivateByHurtType))
        {
            StartCoroutine(Deactivate());
            // React is returned even when Deactivate does nothing because ready is false.
            return HurtResponse.React;
        }
        return new HurtResponse();
    }
}
