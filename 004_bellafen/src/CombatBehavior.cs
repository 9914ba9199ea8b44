/*
 * Watches nearby objects matching the relation, predicts where each moving one will be when a
 * punch lands, and starts the first punch whose sphere it would hit. Load builds the punch list
 * and registers a proximity request. ProcessProximity adds and drops entries in targetData.
 * FixedUpdate refreshes their visibility and velocities and calls ProcessPunches once the global
 * reload has passed, and ExecuteAndBlock runs the action and, unless it is aborted, sets the
 * cooldowns. TargetData is a struct, so every change is written back into the dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using bellafen.Workbench;
using bellafen.Workbench.Extensions;

public class CombatBehavior : WightBehavior {

    /// <summary>
    /// Split by Relations.SplitIdentities and passed to the proximity request, so only objects with
    /// matching identities become targets.
    /// </summary>
    public string relation;

    [Header("Actions")]
    public string[] punches;

    public ActionAdapter[] otherActions;

    /// <summary>
    /// punchReloadTime is a per-action cooldown, stored in reloadUntil after a punch that was not
    /// aborted; reloadTime is the gap after any punch before ProcessPunches runs again.
    /// </summary>
    public float punchReloadTime = 3;
    public float reloadTime;

    /// <summary>
    /// When true, CheckSphere tests the path from the current to the predicted position against the
    /// sphere instead of only the predicted point, so a fast target that passes through the sphere
    /// still counts.
    /// </summary>
    public bool triggerWhenTooFast;

    [Header("Sight")]
    public float maxDistance = 30;
    public SpatialHelper.SightConfig sight;

    /// <summary>
    /// Targets slower than this are never punched; the test is squared, so 2 skips any target whose
    /// sqrMagnitude is below 4.
    /// </summary>
    public float minVelocity;

    public DiscoveryConfig target;

    [Header("Timing Tweaks")]
    public float stopFactor = 0.5f;
    [Header("Weakening")]
    public Range timingError;
    /// <summary>
    /// Weight of a target's current velocity against its extrapolated one: 1 uses only current, 0
    /// only predicted. timingError is sampled into currentTimingError, which is added to the
    /// predicted time.
    /// </summary>
    public float targetCurrentVsFuture = 0.5f;

    /// <summary>
    /// Probability compared with Random.value; a target rolled as ignored is kept out of punches
    /// and visibility updates until it leaves proximity and is added again.
    /// </summary>
    public float ignoreChance;

    /// <summary>
    /// Subtracted from each sphere radius before scaling, so larger values demand a closer hit.
    /// </summary>
    public float punchSphereBuffer;

    public bool debug;

    #region Internal State

    protected bool isRegistered;
    protected List<PunchHelper.IPunchAction> punchActions;

    protected Vector2 lastOwnVelocity;

    protected float defaultMaxVelocity = 16;
    protected float maxXAcceleration = 10;
    protected float ownMaxVelocity;
    /// <summary>
    /// Searched in order by FindMaxVelocity, where the first entry matching an identity wins.
    /// </summary>
    protected MaxVelocity[] maxVelocities = new MaxVelocity[] {
        new MaxVelocity("NPC", 16),
        new MaxVelocity("Player", 16),
        new MaxVelocity("Small", 60),
        new MaxVelocity("Big", 20),
        new MaxVelocity("Fenlight", 16),
        new MaxVelocity("Critter", 20)
    };

    /// <summary>
    /// One entry per nearby object, maintained by ProcessProximity and read by FixedUpdate and
    /// ProcessPunches.
    /// </summary>
    protected Dictionary<Transform, TargetData> targetData = new Dictionary<Transform, TargetData>();

    protected Dictionary<PunchHelper.IPunchAction, float> reloadUntil = new Dictionary<PunchHelper.IPunchAction, float>();
    /// <summary>
    /// Starts at float.MinValue so the first reload check in FixedUpdate passes.
    /// </summary>
    protected float lastPunchTime = float.MinValue;

    protected float currentTimingError;

    // Support

    [Helper] protected ProximityHelper proximity;
    [Helper] protected SpatialHelper spatial;
    [Helper] protected ActionHelper actions;
    [Helper] protected TargetHelper targets;

    #endregion

    protected override void OnComponentEnable()
    {
        base.OnComponentEnable();

        ownMaxVelocity = FindMaxVelocity(Relations.IdentitiesOf(Core.gameObject));

        // Sampled again after each completed punch in ExecuteAndBlock.
        currentTimingError = timingError.Random();
    }

    public override void Load()
    {
        base.Load();

        // Built only once; later Load calls reuse the list and only try to register proximity
        // again.
        if (punchActions == null) {
            punchActions = new List<PunchHelper.IPunchAction>();

            foreach (var type in punches) {
                var action = actions.FindAction(type);
                if (action != null) {
                    // Entries whose action does not implement IPunchAction are dropped without
                    // notice.
                    if (action is PunchHelper.IPunchAction) {
                        punchActions.Add(action as PunchHelper.IPunchAction);
                    }
                }
            }

            foreach (var other in otherActions) {
                var action = actions.FindAction(other.type);
                if (action != null) {
                    // The adapter keeps its own timing and spheres but takes channels from the
                    // real action, which ProcessPunches checks for Movement.
                    other.channels = action.Channels;
                    punchActions.Add(other as PunchHelper.IPunchAction);
                }
            }

            // Ascending TimeToAction, so the quickest action is tried first, and because
            // ProcessPunches returns on the first hit, it wins when several would hit.
            punchActions.Sort((x, y) => x.TimeToAction.CompareTo(y.TimeToAction));
        }

        // With no punch actions no proximity request is made, targetData stays empty and
        // FixedUpdate does nothing.
        if (punchActions.Count > 0) {
            RegisterProximity();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
        CancelProximity();

        // Every remaining target is lost so the target helper drops it; null keys are destroyed
        // objects.
        foreach (var entry in targetData) {
            if (entry.Key == null) {
                continue;
            }
            targets.Lose(entry.Key.gameObject, target);
        }
        targetData.Clear();
    }

    protected void RegisterProximity()
    {
        // The flag keeps the callback from being registered twice; CancelProximity clears it so a
        // later Load can register again.
        if (isRegistered)
            return;

        isRegistered = true;
        proximity.RequestProximity(ProcessProximity, maxDistance, Relations.SplitIdentities(relation));
    }

    protected void CancelProximity()
    {
        if (!isRegistered)
            return;

        isRegistered = false;
        proximity.CancelProximityRequest(ProcessProximity, maxDistance);
    }

    protected void FixedUpdate()
    {
        if (!IsLoaded || targetData.Count == 0) {
            return;
        }

        // Iterates a copy of the keys, since entries are written back inside the loop.
        var targetTransforms = targetData.Keys.ToList();

        // ProcessPunches runs before the velocity refresh below, so each lastVelocity still holds
        // the previous step's value and the difference spans one fixed step; lastOwnVelocity is
        // likewise set only at the end.
        if (lastPunchTime + reloadTime <= Time.time) {
            ProcessPunches(targetTransforms);
        }

        // Update visibility and discover or lose targets
        foreach (var targetTransform in targetTransforms) {
            // Ignored targets are created without a rigidbody, so they are skipped here too.
            if (targetTransform == null || targetData[targetTransform].rigidbody == null || targetData[targetTransform].ignore) {
                continue;
            }

            var data = targetData[targetTransform];
            data.lastVelocity = data.rigidbody.velocity;
            
            bool prevVisible = data.visible;
            data.visible = spatial.IsVisible(maxDistance, sight, targetTransform);
            
            // Discover and Lose fire only when visibility changes, giving the target helper one
            // call per transition.
            if (target.useForWalkTo || target.useForLookAt) {
                if (!prevVisible && data.visible) {
                    targets.Discover(targetTransform.gameObject, target);
                } else if (prevVisible && !data.visible) {
                    targets.Lose(targetTransform.gameObject, target);
                }
            }
            
            targetData[targetTransform] = data;
        }

        lastOwnVelocity = Core.rigidbody.velocity;
    }

    protected void ProcessPunches(List<Transform> targetTransforms)
    {
        var currentOwnVelocity = (Vector2)Core.rigidbody.velocity;

        foreach (var punchAction in punchActions) {
        
            // An expired cooldown is removed here, so reloadUntil only holds actions still
            // reloading.
            if (reloadUntil.ContainsKey(punchAction)) {
                if (reloadUntil[punchAction] > Time.time) {
                    continue;
                } else {
                    reloadUntil.Remove(punchAction);
                }
            }

            // Extrapolate own next velocity
            var timeToAction = punchAction.TimeToAction + Time.fixedDeltaTime + currentTimingError;
            // The prediction horizon is the action's wind-up plus one fixed step plus the sampled
            // error, e.g. 0.3 + 0.02 + 0.05 = 0.37 s.
            var targetOwnVelocity = currentOwnVelocity;
            // A Movement-channel punch scales own velocity by stopFactor rather than
            // extrapolating: 4 with stopFactor 0.5 becomes 2.
            if (punchAction.Channels.IsSet(WightChannelType.Movement)) {
                targetOwnVelocity *= stopFactor;
            } else {
                targetOwnVelocity = ExtrapolateVelocity(lastOwnVelocity, currentOwnVelocity, timeToAction, ownMaxVelocity);
            }

            foreach (var targetTransform in targetTransforms) {
                if (targetTransform == null || targetTransform.rigidbody == null) {
                    continue;
                }

                var data = targetData[targetTransform];

                // Skips targets that are out of sight or were rolled as ignored.
                if (!IsVisible(data)) {
                    continue;
                }

                var currentVelocity = (Vector2)data.rigidbody.velocity;

                // Skip if not fast enough to be interesting
                var sqrMag = currentVelocity.sqrMagnitude;
                if (sqrMag < minVelocity * minVelocity) {
                    continue;
                }

                // Estimate velocities at time of punch
                var futureVelocity = ExtrapolateVelocity(data.lastVelocity, currentVelocity, timeToAction, data.maxVelocity);

                // Compute relative speed
                var currentRelative = Blend(currentOwnVelocity, targetOwnVelocity, 0.5f);
                // Own velocity is the even mix of current and predicted; the target's uses
                // targetCurrentVsFuture. Example: target current (4,0) and predicted (8,0) at
                // weight 0.5 give (6,0); own (2,0) halved to (1,0) gives (1.5,0); relative is
                // (4.5,0).
                var targetRelative = Blend(currentVelocity, futureVelocity, targetCurrentVsFuture);
                var relativeVelocity = targetRelative - currentRelative;

                // Estimate target's future position
                var currentPosition = (Vector2)targetTransform.position - (Vector2)Core.transform.position;
                // Positions are relative to this object; with relative velocity (4.5,0) over 0.37
                // s, a target at (1,0) is predicted near (2.67,0).
                var futurePosition = currentPosition + relativeVelocity * timeToAction;

                // Only spheres with positive x get the side test below: a target at x 2 predicted
                // at x -1 changes sign, so that sphere is skipped.
                foreach (var sphere in punchAction.Spheres) {

                    // If punch expected to the right and we're moving to the left
                    // or punch is intended to the left and we're moving to the right,
                    // we're most probably going to miss it - skip
                    if (sphere.position.x > 0 && Mathf.Sign(currentPosition.x) != Mathf.Sign(futurePosition.x)) {
                        continue;
                    }

                    // Check if target is in punch range
                    if (CheckSphere(sphere, currentPosition, futurePosition)) {

                        // Do random check to let NPC ignore action executed by target
                        data.ignore = UnityEngine.Random.value < ignoreChance;
                        // Written back because TargetData is a struct; the roll happens on every
                        // hit, so a target can become ignored after a punch is aimed at it.
                        targetData[targetTransform] = data;

                        // Execute punch
                        StartCoroutine(ExecuteAndBlock(punchAction, targetTransform.gameObject, futurePosition));
                        
                        // At most one punch starts per call; the remaining actions and targets
                        // wait for a later fixed step.
                        return;

                    }
                }
            }
        }
    }

    protected Vector2 Blend(Vector2 value1, Vector2 value2, float mix)
    {
        // Mix is clamped to 0..1 and weights value1: 0.75 returns 0.75 * value1 + 0.25 * value2.
        var mix1 = Mathf.Clamp01(mix);
        return value1 * mix1 + value2 * (1f - mix1);
    }

    protected float FindMaxVelocity(IEnumerable<string> identities)
    {
        // Identities are tried in order and the first that matches any table entry decides; with
        // no match the result is defaultMaxVelocity.
        foreach (var identity in identities) {
            foreach (var max in maxVelocities) {
                if (Relations.Compare(identity, max.identity)) {
                    return max.velocity;
                }
            }
        }

        return defaultMaxVelocity;
    }

    protected Vector2 ExtrapolateVelocity(Vector2 last, Vector2 current, float duration, float maxVelocity)
    {
        // A zero cap falls back to defaultMaxVelocity.
        if (maxVelocity == 0) {
            maxVelocity = defaultMaxVelocity;
        }

        // Compute acceleration
        var acc = (current - last) / Time.fixedDeltaTime;
        
        // If we detect a hitstop as jump, we'll ignore that value
        if (Math.Abs(last.x) > 10 && Math.Abs(current.x) < 1) {
            // A speed on an axis dropping from above 10 to below 1 in one step has that axis's
            // acceleration zeroed: last.x 12 to current.x 0.5 gives acc.x 0.
            acc.x = 0;
        }
        if (Math.Abs(last.y) > 10 && Math.Abs(current.y) < 1) {
            acc.y = 0;
        }

        // Limit acceleration
        if (Mathf.Abs(acc.x) > maxXAcceleration) {
            // Only x acceleration is capped: with fixedDeltaTime 0.02, going from 0 to 1 gives 50,
            // clamped to 10, and over 0.5 s predicts x = 1 + 5 = 6.
            acc.x = Mathf.Sign(acc.x) * maxXAcceleration; 
        }

        // Extrapolate future velocity
        var future = current + acc * duration;

        // Limit velocity
        if (future.sqrMagnitude > maxVelocity * maxVelocity) {
            // The predicted speed is clamped to maxVelocity keeping its direction: (20,0) with a
            // cap of 16 becomes (16,0).
            future = future.normalized * maxVelocity;
        }

        return future;
    }

    protected bool IsVisible(TargetData data)
    {
        return data.visible && !data.ignore;
    }

    protected bool CheckSphere(PunchHelper.BasicPunchSphere punchSphere, Vector2 currentP, Vector2 futureP)
    {
        // Position and radius of the punch sphere
        var position = spatial.HorizontalPosition(punchSphere.position, futureP.x);
        // The spatial helper places the sphere from its offset and the target's predicted x, and
        // scales the buffered radius.
        var radius = spatial.ApplyScale(punchSphere.radius - punchSphereBuffer);

        // Sphere we need to reach
        var sphere = new Sphere(position, radius);

        // Ensure the target gets couterd when it goes too fast
        bool result = false;
        if (!triggerWhenTooFast) {
            result = sphere.IsInside(futureP);
        } else {
            // Make a line between current position and future position
            var path = Line.Segment(currentP, futureP);
            result = sphere.Intersect(path).IsValid;
        }

        return result;
    }

    protected void ProcessProximity(ProximityHelper.NearObject[] near)
    {   
        foreach (var obj in near) {
            // Objects without a rigidbody never enter targetData.
            if (obj.transform.rigidbody == null) {
                continue;
            }

            if (!targetData.ContainsKey(obj.transform)) {

                // The ignore roll happens when a target enters; an ignored entry has no rigidbody
                // and stays only so the sweep below can remove it.
                bool ignore = UnityEngine.Random.value < ignoreChance;
                TargetData data;
                if (ignore) {
                    data = new TargetData {
                        ignore = true,
                        seen = true,
                    };
                } else {
                    data = new TargetData {
                        rigidbody = obj.transform.rigidbody,
                        lastVelocity = obj.transform.rigidbody.velocity,
                        visible = spatial.IsVisible(maxDistance, sight, obj.transform, obj.sqrDistance),
                        seen = true,
                        maxVelocity = FindMaxVelocity(obj.identities)
                    };
                }
                
                targetData[obj.transform] = data;

                if (IsVisible(data) && (target.useForWalkTo || target.useForLookAt)) {
                    targets.Discover(obj.transform.gameObject, target);
                }

            } else {
                
                // Mark as seen
                var data = targetData[obj.transform];
                // Every object in this callback is marked seen; the sweep below removes the
                // unmarked entries and clears the mark on the rest.
                data.seen = true;
                targetData[obj.transform] = data;

            }

        }

        // Remove out of range targets
        foreach (var t in targetData.Keys.ToArray()) {

            // Because all marks, including those of new entries, are cleared at the end of each
            // callback, an entry is removed by the first callback that does not list it.
            var targetData = this.targetData[t];
            if (!targetData.seen) {
                this.targetData.Remove(t);

                if (t != null) {
                    targets.Lose(t.gameObject, target);
                }
            } else {
                targetData = this.targetData[t];
                targetData.seen = false;
                this.targetData[t] = targetData;
            }

        }
    }

    protected IEnumerator ExecuteAndBlock(PunchHelper.IPunchAction action, GameObject target, Vector3 direction)
    {
        // The predicted relative position is passed as the direction argument.
        var context = Core.ExecuteAction(action.Type, this, target, direction);

        if (context == null) {
            yield break;
        }

        // Wait 1 frame in case the punch is vetoed during its first frame
        yield return new WaitForFixedUpdate();

        // Checked after one fixed step, so an action aborted in its first step sets no cooldown
        // and a later FixedUpdate may try again.
        if (context.State == WightActionState.Aborted) {
            yield break;
        }

        // The global gap and this action's cooldown both start now.
        lastPunchTime = Time.time;
        reloadUntil[action] = Time.time + punchReloadTime;

        // Update timing error that is applied to extrapolation confidence
        currentTimingError = timingError.Random();
    }

    /// <summary>
    /// Pairs an identity with a speed cap for FindMaxVelocity.
    /// </summary>
    protected struct MaxVelocity
    {
        public string identity;
        public float velocity;

        public MaxVelocity(string id, float vel) {
            identity = id;
            velocity = vel;
        }
    }

    /// <summary>
    /// Lets a non-punch action be listed with its own timing and spheres; channels is filled in
    /// Load and not serialized.
    /// </summary>
    [Serializable]
    public class ActionAdapter : PunchHelper.IPunchAction
    {
        public string type;

        public string Type {
            get { return type; }
        }

        [NonSerialized]
        public WightChannelType channels;
        public WightChannelType Channels {
            get { return channels; }
        }

        public float timeToAction;
        public float TimeToAction {
            get { return timeToAction; }
        }

        public PunchHelper.BasicPunchSphere[] spheres;
        public PunchHelper.BasicPunchSphere[] Spheres {
            get { return spheres; }
        }
    }

    /// <summary>
    /// Value type: a copy read from targetData must be stored back after any change.
    /// </summary>
    protected struct TargetData
    {
        public Rigidbody rigidbody;

        public Vector2 lastVelocity;

        public float maxVelocity;

        public bool ignore;

        public bool visible;

        /// <summary>
        /// The mark used by ProcessProximity's sweep.
        /// </summary>
        public bool seen;
    }
}
