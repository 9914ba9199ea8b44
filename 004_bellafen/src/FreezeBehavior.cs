/*
 * While enabled, applies a named set of position and rotation constraints through FreezeHelper,
 * freezing the selected axes or, with thaw set, thawing them. On disable it resets that name.
 */
using UnityEngine;

public class FreezeBehavior : WightBehavior {

    public string constraintName;
    public bool thaw;

    public bool freezePositionX;
    public bool freezePositionY;
    public bool freezePositionZ;
    
    public bool freezeRotationX;
    public bool freezeRotationY;
    public bool freezeRotationZ;

    [Helper]
    protected FreezeHelper freezer;
    
    public override void Initialize() {
        if (string.IsNullOrEmpty(constraintName)) {
            // Without a configured name, Module.name is used; the fallback is set before
            // base.Initialize() runs.
            constraintName = Module.name;
        }

        base.Initialize();
    }

    protected override void OnComponentEnable() {
        base.OnComponentEnable();

        Apply();
    }
    
    protected override void OnDisable() {
        base.OnDisable();

        Reset();
    }

    protected void Apply() {
        // Nothing is applied before initialization, and an existing constraint under the same name
        // is left as it is, so repeated enables do not add it again.
        if (IsInitialized && !freezer.HasConstraint(constraintName)) {
            var constraints = FreezeHelper.CreateFrom(
                freezePositionX, freezePositionY, freezePositionZ,
                freezeRotationX, freezeRotationY, freezeRotationZ
            );
            if (thaw) {
                freezer.Thaw(constraintName, constraints, false);
            } else {
                freezer.Freeze(constraintName, constraints, false);
            }
        }
    }

    protected void Reset() {
        if (IsInitialized) {
            freezer.Reset(constraintName);
        }
    }
}
