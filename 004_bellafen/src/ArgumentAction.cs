using UnityEngine;

/// <summary>
/// Sets the argument to be passed to the next action in a sequence
/// </summary>
public class ArgumentAction: WightAction {
    /// <summary>
    /// What Execute hands on to the follow-up action as its single parameter.
    /// </summary>
    public enum ArgumentType {
        /// <summary>
        /// Instantiates a prefab and sets it as argument
        /// </summary>
        Instantiate,
        /// <summary>
        /// Set a pickup slot as argument
        /// </summary>
        PickupSlot,
        /// <summary>
        /// Sets the direction as argument
        /// </summary>
        Direction,
        /// <summary>
        /// Sets a local direction as argument
        /// </summary>
        LocalDirection,
        /// <summary>
        /// The connected body in a joint component
        /// </summary>
        ConnectedBody
    }

    /// <summary>
    /// Argument type to set
    /// </summary>
    public ArgumentType argumentType = ArgumentType.Instantiate;

    /// <summary>
    /// Prefab to instantiate for <code>ArgumentType.Instantiate</code>
    /// </summary>
    public GameObject instantiate;
    /// <summary>
    /// Takes the object from the shared PrefabPool instead of instantiating it.
    /// </summary>
    public bool loadPrefabFromPool = false;

    /// <summary>
    /// Rotation of a instantiated prefab for <code>ArgumentType.Instantiate</code>
    /// </summary>
    public Vector3 instantiateRotation;

    /// <summary>
    /// Pickup slot to set for <code>ArgumentType.PickupSlot</code>
    /// </summary>
    public PickupHelper.PickupSlot pickupSlot;

    /// <summary>
    /// Direction to set for <code>ArgumentType.Direction</code>
    /// </summary>
    public Vector3 direction;

    /// <summary>
    /// No context type is set, so this action does not ask for any target.
    /// </summary>
    public ArgumentAction() {
        contextType = null;
    }

    public override void Execute(WightActionContext context) {
        base.Execute(context);
        
        object argument = null;

        if(argumentType == ArgumentType.Instantiate) {
            GameObject obj;
            if(loadPrefabFromPool) {
                // The pooled object goes to the Core position with the given rotation;
                // InstantiateAt takes the Core transform.
                obj = PrefabPool.SharedInstance.Get(instantiate, Core.transform.position, Quaternion.Euler(instantiateRotation));
            } else {
                obj = instantiate.InstantiateAt(Core.transform, Quaternion.Euler(instantiateRotation));
            }
            // Tells the new object who made it; objects without a receiver are not an error.
            obj.SendMessage("InstantiatedBy", Core.gameObject, SendMessageOptions.DontRequireReceiver);
            argument = obj;
        } else if(argumentType == ArgumentType.PickupSlot) {
            argument = pickupSlot;
        } else if(argumentType == ArgumentType.Direction) {
            argument = direction;
        } else if(argumentType == ArgumentType.LocalDirection) {
            // Turns the set world direction into the Core's local space.
            argument = Core.transform.InverseTransformDirection(direction);
        } else if(argumentType == ArgumentType.ConnectedBody) {
            var joint = Core.GetComponent<Joint>();
            // Without a joint or a connected body there is no argument, so the action aborts.
            if(joint != null && joint.connectedBody != null) {
                argument = joint.connectedBody.gameObject;
            }
        }

        // Fail if no argument
        if(argument == null) {
            Abort(context);
            return;
        }

        // Overwrites any earlier follow-up parameters with just this argument.
        context.followUpActionParameters = new object[] {
            argument
        };

        Complete(context);
    }

}
