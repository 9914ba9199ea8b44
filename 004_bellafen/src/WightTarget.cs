/*
 * Announces on the global bus when this target becomes discoverable or stops being so, sending
 * "TARGET_SIGNAL" only when that state flips. A target is discoverable while enabled and a player
 * exists; with a finite playerMaxDistance the player must also be within that range, which Update
 * then re-checks every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class WightTarget : MonoBehaviour {

    #region Variables

    public GameObject wight;

    public string wightRelation;
    
    public DiscoveryConfig config;

    protected bool started;
    protected bool isActive;

    public float playerMaxDistance = float.PositiveInfinity;

    #endregion
    #region MonoBehaviour

    protected void Awake() {
        if (wight == null && string.IsNullOrEmpty(wightRelation)) {
            // With neither a wight nor a relation to report, the target turns itself off.
            enabled = false;
        }

        if (config == null) {
            config = new DiscoveryConfig();
        }
    }

    protected IEnumerator Start() {
        started = true;
        // The first check waits one physics step; OnEnable skips checks until Start has run.
        yield return new WaitForFixedUpdate();
        CheckDistance(true);
    }
    protected void OnEnable() {
        if (started) {
            CheckDistance(true);
        }
    }
    protected void OnDisable() {
        CheckDistance(false);
    }

    protected void Update() {
        if (started && !float.IsInfinity(playerMaxDistance)) {
            CheckDistance(true);
        }
    }

    protected void CheckDistance(bool isEnabled) {
        bool discover = isEnabled;

        if (!float.IsInfinity(playerMaxDistance) && Reference.Player != null) {
            Vector3 distance = Reference.Player.transform.position - transform.position;
            // Compares squared lengths. For example, maximum 5 and player offset (3,4,0) give 25
            // <= 25, so the target is discovered.
            discover = isEnabled && distance.sqrMagnitude <= (playerMaxDistance * playerMaxDistance);
        }
        else if (Reference.Player == null) {
            discover = false;
        }

        if (discover && !isActive) {
            Trigger(true);
        }
        else if (!discover && isActive) {
            Trigger(false);
        }
    }
    #endregion
    #region Trigger

    protected void Trigger(bool discover) {
        if (isActive == discover) {
            return;
        }

        isActive = discover;

        GlobalEvents.Bus.Fire("TARGET_SIGNAL", this, 
            new TargetSignalEventArgs(discover, gameObject, config, wightRelation, new[] { wight }));
    }
    #endregion
}
