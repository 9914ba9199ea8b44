using UnityEngine;

[System.Serializable]
public class CageBreaking : MonoBehaviour, IHurt {
    public HurtType reactOnHurtType = HurtType.Thrown | HurtType.Blow | HurtType.Hit | HurtType.Fall | HurtType.ForceField | HurtType.Projectile;
    public GameObject[] targets;
    bool ready = true;
    public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType) {
        // A hurt whose bits all lie in reactOnHurtType breaks the cage; ready is never cleared, so
        // repeated hurts run DestroyCage again.
        if (ready == true && Hurt.Is(reactOnHurtType, hurtType)) DestroyCage();
        return HurtResponse.None;
    }
    public virtual void DestroyCage() {
        foreach (GameObject target in targets) {
            if (target == null) continue;
            // Only the first hinge joint on each target is removed.
            Destroy((HingeJoint) target.GetComponent(typeof(HingeJoint)));
        }
    }
}
