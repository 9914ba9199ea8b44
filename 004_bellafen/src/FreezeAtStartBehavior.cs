/*
 * Fully freezes the nearest parent rigidbody at Awake and restores its earlier constraints
 * waitFrames physics steps after Initialize. FreezeAll doubles as the nothing-to-restore marker,
 * so a body that was already fully frozen is left alone and no coroutine starts.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Freeze objects at startup to avoid flying Wights.
/// </summary>
public class FreezeAtStartBehavior : WightComponent {

    protected Rigidbody rb;

    protected RigidbodyConstraints original = RigidbodyConstraints.FreezeAll;

    public int waitFrames = 4;

	protected override void Awake() {
        base.Awake();

        rb = gameObject.GetComponentInParents<Rigidbody>(true);

        if (rb != null && rb.constraints != RigidbodyConstraints.FreezeAll) {
            original = rb.constraints;
            rb.constraints = RigidbodyConstraints.FreezeAll;
        }
    }

    public override void Initialize() {
        base.Initialize();

        if (rb != null && original != RigidbodyConstraints.FreezeAll) {
            StartCoroutine(UnfreezeCoroutine());
        }
    }

    protected IEnumerator UnfreezeCoroutine() {
        for (int frames = 0; frames < waitFrames; frames++) { yield return new WaitForFixedUpdate(); }
        rb.constraints = original;
        original = RigidbodyConstraints.FreezeAll;
        // With original reset and rb cleared, a later Initialize starts no second coroutine.
        rb = null;
    }

}
