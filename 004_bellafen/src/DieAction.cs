/*
 * Kills the Core object, optionally leaving a replacement in its place. The coroutine plays a
 * sound and spawns the replacement at the Core transform. The replacement takes the Core's
 * velocity and never collides with the old body, and the camera and player references move over to
 * it. Destruction is first requested with a delay; one physics step later the pickups are detached
 * and destruction is requested again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Destroys the core object
/// </summary>
public class DieAction: WightAction {

    public GameObject replaceWith;
    public bool inheritVelocity = true;
    public bool dropPickups = true;
    public bool applyRotation = true;

    public bool updateReferences = true;
    
    [Helper]
    protected PickupHelper pickups;

    [Helper]
    protected SoundHelper sounds;

    public DieAction() {
        if(type == null) {
            type = "die";
        }
    }
    
    public override void Execute (WightActionContext context)
    {
        base.Execute (context);
        
        StartCoroutine(Die());
    }

    private IEnumerator Die()
    {
        sounds.Play(this, "Die");

        if (replaceWith != null)
        {
            var rotation = Quaternion.identity;
            if (applyRotation)
            {
                rotation = Core.transform.rotation;
            }
            
            var instance = replaceWith.InstantiateAt(Core.transform, rotation); 
            // Read before any destruction is requested, so the replacement and the message receive
            // the Core's final velocity.
            var velocity = Core.rigidbody.velocity;

            if(instance.rigidbody != null) {
                IgnoreCollision.For(Core.rigidbody, instance.rigidbody, Mathf.Infinity);
                if(inheritVelocity) {
                    instance.rigidbody.velocity = velocity;
                }
            }

            instance.SendMessage("InstantiateVelocity", velocity, false);

            if(updateReferences) {
                if (Reference.CameraTarget == Core.gameObject)
                {
                    Reference.CameraTarget = instance;
                }

                if (Reference.Player == Core.gameObject)
                {
                    Reference.Player = instance;
                }
            }

            // After this, each DROPPED event makes the replacement ignore collision with the
            // dropped pickup, as long as the replacement still exists.
            events.Consume<PickupEventArgs>("DROPPED", delegate(object sender, PickupEventArgs args) {
                if(instance != null) {
                    IgnoreCollision.For(instance, args.Pickup, Mathf.Infinity);
                }
            }, true);
        }

        // Move out of the way of further simulation
        Core.gameObject.DestroyNicely(0.1f);
        // Waits one physics step before detaching pickups.
        yield return new WaitForFixedUpdate();

        // Detach pickups (they don't get destroyed)
        if(dropPickups && pickups.PickupCount > 0) {
            pickups.DetachAll();
        }

        Core.gameObject.DestroyNicely();
    }

}
