using UnityEngine;

/// <summary>
/// Attach to or detach from an object as a joint
/// </summary>
public class AttachAction : WightAction {

    /// <summary>
    /// Unique name of the joint that will be created
    /// </summary>
    public string jointName = "Main";
    
    /// <summary>
    /// Whether to remove the joint again
    /// </summary>
    public bool detach = false;

    [Helper]
    protected JointHelper joints;

    public AttachAction() {
        contextType = typeof(EmptyTargetWightActionContext);
    }

    public override void Execute(WightActionContext context) {
        base.Execute(context);

        var tcontext = context as EmptyTargetWightActionContext;

        if(!detach) {

            GameObject target = tcontext.Target;
            
            // Check if this action has already been executed and reversed
            // In that case don't do anything
            if(target != null && target.hingeJoint != null && target.hingeJoint.connectedBody == Core.rigidbody) {
                Complete(context);
                return;
            }

            // A joint name exists once; a second attach moves the joint to the new target.
            if(joints.HasJoint(jointName)) {
				joints.UpdateConnection(jointName, target);
            } else {
                joints.AddJoint<HingeJoint>(jointName, target);
            }
        } else {
            // Detaching ignores the target in the context.
            joints.RemoveJoint(jointName);
        }
        Complete(context);
    }
}
