/*
 * Adds, removes or clears a named set of rigidbody axis locks through the freeze helper.
 * CanExecute makes sure each constraint name is added only once and cleared only if it exists.
 * Execute builds a RigidbodyConstraints mask from the six axis flags and either freezes, thaws or
 * resets under constraintName.
 */
using UnityEngine;

public class FreezeAction : WightAction
{
    [HelperAttribute]
    protected FreezeHelper freezer;

    public FreezeOption action = FreezeOption.Freeze;
    /// <summary>
    /// Passed to the freeze helper with Freeze and Thaw; Reset does not use it.
    /// </summary>
    public bool resetOnStateSwitch = false;

    /// <summary>
    /// Key the helper stores the constraint under; an empty name makes CanExecute fail.
    /// </summary>
    public string constraintName = "unnamed";

    public bool freezePositionX = false;
    public bool freezePositionY = false;
    public bool freezePositionZ = false;

    public bool freezeRotationX = false;
    public bool freezeRotationY = false;
    public bool freezeRotationZ = false;

    public FreezeAction()
    {
    }

    public override bool CanExecute(WightActionContext context)
    {
        if (string.IsNullOrEmpty(constraintName))
        {
            return false;
        }

        // Reset needs an existing constraint, while Freeze and Thaw need the name to be free, so a
        // duplicate Freeze under one name is refused.
        if (action == FreezeOption.Reset)
        {
            return freezer.HasConstraint(constraintName);
        }
        else
        {
            return !freezer.HasConstraint(constraintName);
        }
    }

    public override void Execute(WightActionContext context)
    {
        base.Execute(context);
        if (action == FreezeOption.Reset)
        {
            freezer.Reset(constraintName);
        }
        else
        {
            // The axis flags are used only for Freeze and Thaw.
            RigidbodyConstraints bodyConstraints = FreezeHelper.CreateFrom(
                freezePositionX, freezePositionY, freezePositionZ,
                freezeRotationX, freezeRotationY, freezeRotationZ);
            if (action == FreezeOption.Thaw)
            {
                freezer.Thaw(constraintName, bodyConstraints, resetOnStateSwitch);
            }
            else
            {
                freezer.Freeze(constraintName, bodyConstraints, resetOnStateSwitch);
            }
        }
        Complete(context);
    }

    public enum FreezeOption
    {
        Freeze,
        Thaw,
        Reset
    }
}
