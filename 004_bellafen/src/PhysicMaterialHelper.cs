/*
 * Keeps a stack of named physic material requests and gives the collider the material for the
 * topmost unexpired entry. Push and Pop edit the stack, and FixedUpdate reapplies it so timed
 * entries fall away once their deadline passes. The applied type is cached, so the material is
 * reassigned only when the top entry's type changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhysicMaterialHelper : WightHelper {
    protected PhysicMaterialConfig materialConfig;
    protected struct MaterialFrame {
        public string name;
        public PhysicMaterialConfig.MaterialType type;
        public float validUntil;
    }
    protected List<MaterialFrame> materialStack = new List<MaterialFrame>();

    /// <summary>
    /// Starts as an undefined enum value, so the first ApplyStack always calls SwitchInternal.
    /// </summary>
    protected PhysicMaterialConfig.MaterialType appliedType = (PhysicMaterialConfig.MaterialType) (-1);

    public override void Initialize() {
        base.Initialize();

        WantsFixedUpdate = true;

        // Base frame with the enum's zero-valued type and no expiry, so there is a fallback once
        // every pushed frame is gone.
        materialStack.Add(new MaterialFrame {
            name = "Original",
            validUntil = -1
        });
        ApplyStack();
    }

    public override void Load() {
        base.Load();

        materialConfig = Core.GetConfig<PhysicMaterialConfig>();
    }

    protected override void FixedUpdate() {
        base.FixedUpdate();

        ApplyStack();
    }

    public void Push(string name, PhysicMaterialConfig.MaterialType type, float duration = -1) {
        // A name already on the stack is never added twice. A positive duration only moves its
        // deadline, e.g. duration 2 at time 10 sets 12, and its type stays unchanged.
        for (int i = materialStack.Count - 1; i >= 0; --i) {
            if (materialStack[i].name == name) {
                if (duration > 0) {
                    MaterialFrame frame = materialStack[i];
                    frame.validUntil = Time.time + duration;
                    materialStack[i] = frame;
                }
                return;
            }
        }

        materialStack.Add(new MaterialFrame {
            name = name,
            type = type,
            validUntil = (duration >= 0 ? Time.time + duration : -1)
        });

        ApplyStack();
    }

    public void Pop(string name) {
        for (int i = materialStack.Count - 1; i >= 0; --i) {
            if (materialStack[i].name == name) {
                materialStack.RemoveAt(i);
                break;
            }
        }

        ApplyStack();
    }

    protected void ApplyStack() {
        // Walks down from the top and discards expired frames until it reaches a live one; expired
        // frames below that one stay until they surface.
        for (int i = materialStack.Count - 1; i >= 0; --i) {
            if (materialStack[i].validUntil >= 0) {
                if (materialStack[i].validUntil < Time.time) {
                    materialStack.RemoveAt(i);
                    continue;
                }
            }

            if (materialStack[i].type != appliedType) {
                SwitchInternal(materialStack[i].type);
            }

            break;
        }
    }

    protected void SwitchInternal(PhysicMaterialConfig.MaterialType type) {
        appliedType = type;

        // Looks in the loaded config first, then in the global list. If neither holds the type,
        // the collider keeps its material, but appliedType still records the type.
        if (materialConfig != null) {
            foreach (PhysicMaterialConfig.MaterialConfig item in materialConfig.materials) {
                if (item.type == type) {
                    Core.collider.sharedMaterial = item.material;
                    return;
                }
            }
        }

        if (WightGlobal.SharedInstance != null) {
            foreach (PhysicMaterialConfig.MaterialConfig item in WightGlobal.SharedInstance.physicMaterials) {
                if (item.type == type) {
                    Core.collider.sharedMaterial = item.material;
                    return;
                }
            }
        }
    }
}
