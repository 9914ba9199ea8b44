/*
 * Makes an item cling to ground it falls into. On trigger contact while descending, it adds a
 * FixedJoint once until dropped again; pickup removes its joints.
 */
using UnityEngine;
using Bellafen.Tweener;
using Bellafen.Tweener.Core;

public class Stick : MonoBehaviour
{
    public float rotationOffset = 20;

    protected void OnPickup() {
        Joint[] joints = GetComponents<Joint>();
        foreach (Joint joint in joints) {
            Destroy(joint);
        }
    }

    protected void OnDrop() {
        enabled = true;
    }

    /// <summary>
    /// Unity still sends trigger messages to disabled behaviours, so enabled is checked by hand and
    /// acts as a one-shot flag that OnDrop resets.
    /// </summary>
    protected void OnTriggerEnter(Collider other) {
    
        // Only stick when active
        if (!enabled || rigidbody.isKinematic) return; 

        // Don't stick when rising
        if (rigidbody.velocity.y > 0) return;

        // Ignore items we can't stuck to
        if (other.isTrigger) return;
        if (!Relations.Is(other.gameObject, "Ground") || Relations.Is(other.gameObject, "IgnoreStick"))
            return;
        
        // Deactivate
        enabled = false;

        // Stick to other
        FixedJoint joint = gameObject.AddComponent<FixedJoint>();
        
        Sound.Play(this, "Stick", 1, 1);

        // If the other collider has no rigidbody, the joint stays unconnected and pins the item in
        // world space.
        if (other.attachedRigidbody != null) {
            joint.connectedBody = other.attachedRigidbody;
        }
    }

}
