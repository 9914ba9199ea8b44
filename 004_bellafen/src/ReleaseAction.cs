/*
 * Ends a hold: the action can execute only while a joint named holdon exists, and executing
 * removes that joint and completes at once.
 */
using UnityEngine;

public class ReleaseAction : WightAction
{
    [Helper]
    protected JointHelper joints;

    public ReleaseAction() { }

    public override bool CanExecute(WightActionContext context)
    {
        return joints.HasJoint("holdon");
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);

        joints.RemoveJoint("holdon");

        Complete(context);
    }
}
