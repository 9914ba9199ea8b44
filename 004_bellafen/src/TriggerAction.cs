/*
 * Applies a fixed set of scene changes in one call and completes at once. It deactivates,
 * activates, toggles and destroys configured objects, adds or removes a HingeJoint on the wight,
 * and sends WightTriggerEvent to each listed object.
 */
using UnityEngine;

public class TriggerAction : WightAction
{
    // Manipulate Gameobjects?
    public GameObject objectToDisable;
    public GameObject objectToEnable;
    public GameObject objectToToggle;
    public GameObject objectToDestroy;

    // Call object-Triggers
    public GameObject[] sendMessage; // using BroadcastMessage for objects without components can cause errors

    // Manipulate Fixation
    public FIXATION_HANDLE wightFixation = FIXATION_HANDLE.none;
    public enum FIXATION_HANDLE
    {
        none,
        create,
        destroy
    }

    public TriggerAction() { }

    public override bool CanExecute(WightActionContext context)
    {
        return true;
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);

        // DESTROY/DISABLE/ENABLE
        if (objectToDisable != null)
            objectToDisable.SetActive(false);
        // The steps run in this order, so an object set in both objectToDisable and objectToEnable
        // ends up active.
        if (objectToEnable != null)
            objectToEnable.SetActive(true);
        // Toggling reads activeSelf, the object's own flag, regardless of whether a parent is
        // inactive.
        if (objectToToggle != null)
            objectToToggle.SetActive(!objectToToggle.activeSelf);
        if (objectToDestroy != null)
            objectToDestroy.DestroyNicely();


        // HANDLE FIXATION
        switch (wightFixation) {
            case FIXATION_HANDLE.none:
                break;
            // Adds a HingeJoint only when the wight has none, so repeated triggers do not stack
            // joints.
            case FIXATION_HANDLE.create:
                if (Core.gameObject.hingeJoint == null)
                    Core.gameObject.AddComponent("HingeJoint");
                break;
            case FIXATION_HANDLE.destroy:
                if (Core.gameObject.GetComponent("HingeJoint"))
                    Destroy(Core.gameObject.GetComponent("HingeJoint"));
                break;
        }

        // SEND TRIGGER EVENT
        foreach(GameObject obj in sendMessage)
            if (obj != null)
                obj.SendMessage("WightTriggerEvent", SendMessageOptions.DontRequireReceiver);


        // Completes within the same Execute call, so this action runs for no frames beyond it.
        Complete(context);
    }

    protected override void Cleanup(WightActionContext context, bool successful)
    {
        base.Cleanup(context, successful);
    }
}
