using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Points a creature at a target while a matching actuator enters, and optionally reverts after a
/// duration or on leaving to one side.
/// </summary>
public class TargetOverrideTrigger : MonoBehaviour
{
    public string actuatorRelation = "Player";
    public Transform target;
    public GameObject overrideOn;
    public string overrideRelation;
    public bool overrideOnActuator;
    /// <summary>
    /// Infinity means the override is never reverted by time.
    /// </summary>
    public float duration = float.PositiveInfinity;
    public DiscoveryConfig targetConfig;
    public bool resetOnExitLeft;
    public bool resetOnExitRight;

    protected uint coroutineId;

    protected void Start()
    {
        // With no target the component turns itself off, so the trigger callbacks only see null
        // targets through later changes.
        if (target == null) {
            enabled = false;
            return;
        }

        if (targetConfig == null) {
            targetConfig = new DiscoveryConfig();
        }
    }

    protected void Override(GameObject actuator, bool revert = false)
    {
        // Hard-override given creature to be targeted.
        if (overrideOn != null) {
            Critter ctr = overrideOn.GetComponent<Critter>();
            if (ctr != null) {
                ctr.MoveTarget = revert ? null : target;
            }
        }

        // Check if we should override other entities too.
        if (overrideOn != null || !String.IsNullOrEmpty(overrideRelation) || overrideOnActuator) {
            // The signal is sent only when the config is used for walking or looking.
            if (targetConfig.useForWalkTo || targetConfig.useForLookAt) {
                if (target != null) {
                    GlobalEvents.Bus.Fire("TARGET_SIGNAL", this, new TargetSignalEventArgs(
                        !revert, target.gameObject, targetConfig, overrideRelation,
                        overrideOn, overrideOnActuator ? actuator : null
                    ));
                }
            }
        }
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (!other.gameObject.Is(actuatorRelation) || target == null) {
            return;
        }

        GameObject actuator = other.PhysicsRoot();

        // Override on entry.
        Override(actuator);

        // Schedule revert if desired.
        if (!float.IsInfinity(duration)) {
            StartCoroutine(ResetCoroutine(actuator));
        }
    }

    protected IEnumerator ResetCoroutine(GameObject actuator)
    {
        // Acquire id of coroutine.
        uint myId = ++coroutineId;

        yield return new WaitForSeconds(duration);

        // Get the intended move target from the other creature.
        Critter ctr = overrideOn != null ? overrideOn.GetComponent<Critter>() : null;

        // Abort if another coroutine id exists or the target has been changed during the wait.
        if (myId != coroutineId || (ctr != null && ctr.MoveTarget != target)) {
            yield break;
        }

        Override(actuator, true);
    }

    protected void OnTriggerExit(Collider other)
    {
        // Filter wrongfully collided objects and make sure the gameobject has a target.
        if (!other.gameObject.Is(actuatorRelation) || target == null) {
            return;
        }

        if (resetOnExitLeft || resetOnExitRight) {
            // Determine if object came from left or right: value is either >= 0 if right and < 0 if left.
            // Using InverseTransform here ensures that we can say "left" or "right" according to the current
            //  rotation of our gameobject.
            Vector3 local = transform.InverseTransformPoint(other.transform.position);
            // Measuring against the collider centre in local space makes left and right follow the
            // trigger's rotation.
            Vector3 localCenter = transform.InverseTransformPoint(collider.bounds.center);
            float pointX = local.x - localCenter.x;

            // Revert if it happens to be the chosen direction.
            if ((resetOnExitLeft && pointX < 0) || (resetOnExitRight && pointX >= 0)) {
                // Cancel ongoing coroutine.
                ++coroutineId;

                // Revert on exit.
                Override(other.PhysicsRoot(), true);
            }
        }
    }
}
