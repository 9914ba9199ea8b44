/*
 * Forwards Unity's collision and trigger messages, which the engine delivers to MonoBehaviour
 * methods by name, to public C# events so other code can subscribe from outside this component.
 * Each message handler wraps its argument in a new PhysicsEventArgs and raises the matching event
 * with this component as sender.
 */
using System;
using UnityEngine;

/// <summary>
/// Redirects physics events for a given object to event handlers.
/// </summary>
public class PhysicsEventRedirector : MonoBehaviour {
    /// <summary>
    /// Only the property matching the constructor used is set and the other stays null, so
    /// collision handlers read Collision and trigger handlers read Collider.
    /// </summary>
    public class PhysicsEventArgs : EventArgs {
        public PhysicsEventArgs(Collider other) {
            Collider = other;
        }

        public PhysicsEventArgs(Collision info) {
            Collision = info;
        }

        public Collider Collider { get; protected set; }
        public Collision Collision { get; protected set; }
    }

    public event EventHandler<PhysicsEventArgs> CollisionEnter;
    public event EventHandler<PhysicsEventArgs> CollisionExit;
    public event EventHandler<PhysicsEventArgs> CollisionStay;

    public event EventHandler<PhysicsEventArgs> TriggerEnter;
    public event EventHandler<PhysicsEventArgs> TriggerExit;
    public event EventHandler<PhysicsEventArgs> TriggerStay;

    /// <summary>
    /// The null check skips raising when nothing is subscribed, since invoking a null event
    /// delegate would throw.
    /// </summary>
    protected void OnCollisionEnter(Collision info) {
        if (CollisionEnter != null) {
            CollisionEnter(this, new PhysicsEventArgs(info));
        }
    }

    protected void OnCollisionExit(Collision info) {
        if (CollisionExit != null) {
            CollisionExit(this, new PhysicsEventArgs(info));
        }
    }

    protected void OnCollisionStay(Collision info) {
        if (CollisionStay != null) {
            CollisionStay(this, new PhysicsEventArgs(info));
        }
    }

    protected void OnTriggerEnter(Collider other) {
        if (TriggerEnter != null) {
            TriggerEnter(this, new PhysicsEventArgs(other));
        }
    }

    protected void OnTriggerExit(Collider other) {
        if (TriggerExit != null) {
            TriggerExit(this, new PhysicsEventArgs(other));
        }
    }

    protected void OnTriggerStay(Collider other) {
        if (TriggerStay != null) {
            TriggerStay(this, new PhysicsEventArgs(other));
        }
    }
}
