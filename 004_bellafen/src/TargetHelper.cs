/*
 * Picks a walk-to and a look-at target for the core from a pool of discovered objects. Discoveries
 * arrive through Discover and Lose calls or TARGET_SIGNAL events. Each target's configs are merged
 * into one CombinedDiscoveryConfig with shared flags, priority, distance bounds and expiry. Every
 * FixedUpdate retries losses held back by a minimum time and drops destroyed targets. It then
 * filters the rest by distance bounds and, for each role, picks the lowest score of squared
 * distance minus a signed squared priority. Assigning WalkTo or LookAt fires found, changed and
 * lost events and sends messages to the old and new target objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//Targeting
public class TargetHelper : WightHelper
{
  /// <summary>
  /// Flag values, so WalkTo (1) and LookAt (2) can be combined.
  /// </summary>
  [Flags]
  public enum TargetType
  {
    Undefined = 0,
    WalkTo    = 1 << 0,
    LookAt    = 1 << 1,
  }

  /// <summary>
  /// Payload for the OnResignedTarget and OnBecameTarget messages sent to target objects.
  /// </summary>
  public class TargetMessageInfo
  {
    public GameObject sender;
    public TargetType targetType;
  }

  /// <summary>
  /// Merges every DiscoveryConfig that currently points at one target, remembering when each was
  /// added.
  /// </summary>
  [Serializable]
  public class CombinedDiscoveryConfig : DiscoveryConfig
  {
    public GameObject Target { get { return target; }}
    public float RemoveTime { get { return removeTime; }}

    protected float removeTime;
    protected GameObject target;
    protected Dictionary<DiscoveryConfig, float> children =
      new Dictionary<DiscoveryConfig, float>();

    public CombinedDiscoveryConfig(GameObject target) {
      this.target = target;
    }

    public TargetHelper.CombinedDiscoveryConfig Combine(DiscoveryConfig other,
      bool update=false)
    {
      // Passing update true keeps an existing child's start time; otherwise the start time is
      // reset to now, restarting its minimum and removal timers.
      if (!update || !children.ContainsKey(other)) children[other] = Time.time;
      Update();
      return this;
    }

    public bool MinimumTimeInEffect(DiscoveryConfig config) {
      if (!children.ContainsKey(config)) return false;
      float startTime = children[config];
      // True while the config's minimum time since it was added hasn't passed; unknown configs
      // return false.
      return startTime + config.minimumTime > Time.time;
    }

    public bool Remove(DiscoveryConfig other) {
      // Returns true once no children remain, which tells Lose to drop the whole target.
      if (children.Remove(other) && children.Count > 0) Update();
      return children.Count == 0;
    }

    public bool Contains(DiscoveryConfig config) { return children.ContainsKey(config); }

    /// <summary>
    /// Rebuilds the merged values from scratch: flags are ORed, priority is the highest, distance
    /// ranges widen to cover every child, and removeTime is the latest expiry. Example:
    /// selfDistance 2..5 and 4..10 give 2..10; children added at 10 and 11 with removeAfter 3 and 5
    /// give removeTime 16.
    /// </summary>
    protected void Update() {
      useForLookAt = false;
      useForWalkTo = false;
      priority = int.MinValue;
      removeTime = 0f;
      selfDistance.minimum = playerDistance.minimum = float.PositiveInfinity;
      selfDistance.maximum = playerDistance.maximum = 0f;
      // Iterates a copy because expired children are removed inside the loop.
      foreach (KeyValuePair<DiscoveryConfig, float> data in children.ToArray()) {
        DiscoveryConfig config = data.Key;
        float time = data.Value;
        if (config.removeAfter > 0f && time + config.removeAfter < Time.time) {
          children.Remove(config);
          continue;
        }

        useForLookAt = config.useForLookAt || useForLookAt;
        useForWalkTo = config.useForWalkTo || useForWalkTo;
        priority = Mathf.Max(config.priority, priority);
        selfDistance.minimum = Mathf.Min(selfDistance.minimum, config.selfDistance.minimum);
        selfDistance.maximum = Mathf.Max(selfDistance.maximum, config.selfDistance.maximum);
        playerDistance.minimum = Mathf.Min(playerDistance.minimum, config.playerDistance.minimum);
        playerDistance.maximum = Mathf.Max(playerDistance.maximum, config.playerDistance.maximum);
        if (config.removeAfter > 0f && removeTime < (time + config.removeAfter))
          removeTime = time + config.removeAfter;
      }
    }
  }


  public GameObject WalkTo {
    get { return _walkTo; }
    set {
      if (_walkTo == value) return;
      TargetMessageInfo msgInfo = new TargetMessageInfo() { sender=Core.gameObject,
        targetType=TargetType.WalkTo };
      // The order is fixed for listeners: the old target is told first, then TargetFound fires
      // only when going from none to one, TargetChanged always fires, TargetLost fires only when
      // going to none, and the new target is told last.
      if (_walkTo != null) _walkTo.SendMessage("OnResignedTarget", msgInfo, SendMessageOptions.DontRequireReceiver);
      GameObject oldTarget = _walkTo;
      _walkTo = value;
      var targetChangedArgs = new TargetChangedEventArgs(TargetType.WalkTo, oldTarget, _walkTo);
      if (oldTarget == null && _walkTo != null) TargetFound.Fire(this, targetChangedArgs);
      TargetChanged.Fire(this, targetChangedArgs);
      if (oldTarget != null && _walkTo == null) TargetLost.Fire(this, targetChangedArgs);
      if (_walkTo != null) _walkTo.SendMessage("OnBecameTarget", msgInfo, SendMessageOptions.DontRequireReceiver);
    }
  }
  public GameObject LookAt {
    get { return _lookAt; }
    set {
      if (_lookAt == value) return;
      TargetMessageInfo msgInfo = new TargetMessageInfo() { sender=Core.gameObject,
        targetType=TargetType.LookAt };
      if (_lookAt != null) _lookAt.SendMessage("OnResignedTarget", msgInfo, SendMessageOptions.DontRequireReceiver);
      GameObject oldTarget = _lookAt;
      _lookAt = value;
      var targetChangedArgs = new TargetChangedEventArgs(TargetType.LookAt, oldTarget, _lookAt);
      if (oldTarget == null && _lookAt != null) TargetFound.Fire(this, targetChangedArgs);
      TargetChanged.Fire(this, targetChangedArgs);
      if (oldTarget != null && _lookAt == null) TargetLost.Fire(this, targetChangedArgs);
      if (_lookAt != null) _lookAt.SendMessage("OnBecameTarget", msgInfo, SendMessageOptions.DontRequireReceiver);
    }
  }
  /// <summary>
  /// Chooses which reference point ranks candidates for each role; see SelectDistance.
  /// </summary>
  public TargetDistance WalkToSelection = TargetDistance.Self;
  public TargetDistance LookAtSelection = TargetDistance.Self;

  protected EventPublication<EventArgs> TargetFound;
  protected EventPublication<TargetChangedEventArgs> TargetChanged;
  protected EventPublication<EventArgs> TargetLost;

  protected Dictionary<GameObject, CombinedDiscoveryConfig> targets =
    new Dictionary<GameObject, CombinedDiscoveryConfig>();
  protected GameObject _walkTo;
  protected GameObject _lookAt;
  /// <summary>
  /// Losses postponed because the config's minimum time was still running; FixedUpdate retries
  /// them.
  /// </summary>
  protected List<KeyValuePair<CombinedDiscoveryConfig, DiscoveryConfig>> expiring =
    new List<KeyValuePair<CombinedDiscoveryConfig, DiscoveryConfig>>();
  /// <summary>
  /// Destroyed targets collected during iteration and removed afterwards, since the dictionary
  /// can't change while it is enumerated.
  /// </summary>
  protected List<GameObject> toRemove = new List<GameObject>();

  /// <summary>
  /// Per-target cache of squared distances; NaN means not computed yet, and FixedUpdate resets it
  /// for each target.
  /// </summary>
  private float sqrToSelf;
  private float sqrToWalkTo;
  private float sqrToLookAt;
  private float sqrToPlayer;


  public override void Initialize() {
    base.Initialize();
    WantsFixedUpdate = true;

    TargetFound = events.Publish<EventArgs>("TARGET_FOUND", TargetFound);
    TargetChanged = events.Publish<TargetChangedEventArgs>("TARGET_CHANGED", TargetChanged);
    TargetLost = events.Publish<EventArgs>("TARGET_LOST", TargetLost);

    GlobalEvents.Bus.Consume<TargetSignalEventArgs>("TARGET_SIGNAL",
      OnTargetSignal);
  }


  public void Discover(GameObject target, DiscoveryConfig config, bool updateOnly=false) {
    // A new target gets a fresh combined config; an existing one merges the config, keeping its
    // start time when updateOnly is set.
    if (!targets.ContainsKey(target)) {
      // when combining with empty object, it sets the start times...
      targets[target] = new CombinedDiscoveryConfig(target).Combine(config);
    }
    else {
      targets[target] = targets[target].Combine(config, updateOnly);
    }
  }

  /// <summary>
  /// A null config drops the target outright. A config still within its minimum time is queued in
  /// expiring instead; otherwise only that config is removed, and the target goes when none are
  /// left.
  /// </summary>
  public void Lose(GameObject target, DiscoveryConfig config=null) {
    if (targets.ContainsKey(target)) {
      bool remove=false;
      if (config == null) remove = true;
      else if (targets[target].MinimumTimeInEffect(config))
        expiring.Add(new KeyValuePair<CombinedDiscoveryConfig, DiscoveryConfig>(
          targets[target], config));
      else remove = targets[target].Remove(config);

      if (remove) targets.Remove(target);
    }
  }
  public bool HasTarget(GameObject target) { return targets.ContainsKey(target); }
  public bool HasTarget(GameObject target, DiscoveryConfig config) {
    if (!targets.ContainsKey(target)) return false;
    return targets[target].Contains(config);
  }

  protected void OnTargetSignal(object sender, TargetSignalEventArgs args) {
    if (Core == null) return;
    // A null Recipients list admits every receiver; a non-empty RecipientIdentity must also match
    // this core's relations.
    if (args.Recipients != null && !args.Recipients.Contains(Core.gameObject)) return;
    if (!String.IsNullOrEmpty(args.RecipientIdentity) &&
      !Relations.Is(Core.gameObject, args.RecipientIdentity))
    {
      return;
    }
    if (args.Discover) Discover(args.Target, args.Config);
    else Lose(args.Target, args.Config);
  }


  /// <summary>
  /// Returns a squared distance, computed once per target and then read from the cache. Self and
  /// Player measure from the core or the player, infinity without a player. Any other mode measures
  /// a walk-to candidate against the current LookAt and everything else against the current WalkTo,
  /// infinity when that target is unset.
  /// </summary>
  protected float SelectDistance(Transform target, TargetDistance mode, TargetType type=TargetType.Undefined) {
    if (mode == TargetDistance.Self) {
      if (Single.IsNaN(sqrToSelf)) {
        sqrToSelf = (target.position - Core.transform.position).sqrMagnitude;
      }
      return sqrToSelf;
    }
    else if (mode == TargetDistance.Player) {
      if (Single.IsNaN(sqrToPlayer)) {
        if (Reference.Player != null)
          sqrToPlayer = (target.position - Reference.Player.transform.position).sqrMagnitude;
        else
          sqrToPlayer = Single.PositiveInfinity;
      }
      return sqrToPlayer;
    }
    else if (type == TargetType.WalkTo) {
      if (Single.IsNaN(sqrToLookAt)) {
        if (LookAt != null)
          sqrToLookAt = (target.position - LookAt.transform.position).sqrMagnitude;
        else
          sqrToLookAt = Single.PositiveInfinity;
      }
      return sqrToLookAt;
    }
    else {
      if (Single.IsNaN(sqrToWalkTo)) {
        if (WalkTo != null)
          sqrToWalkTo = (target.position - WalkTo.transform.position).sqrMagnitude;
        else
          sqrToWalkTo = Single.PositiveInfinity;
      }
      return sqrToWalkTo;
    }
  }


  protected override void FixedUpdate() {
    // Walks backwards so RemoveAt doesn't skip entries.
    for (int i = expiring.Count-1; i >= 0; i--) {
      if (!expiring[i].Key.MinimumTimeInEffect(expiring[i].Value)) {
        Lose(expiring[i].Key.Target, expiring[i].Value);
        expiring.RemoveAt(i);
      }
    }

    CombinedDiscoveryConfig walkToTarget = null;
    float walkToDistance = 0f;
    CombinedDiscoveryConfig lookAtTarget = null;
    float lookAtDistance = 0f;

    foreach (GameObject current in targets.Keys) {
      if (current == null) { toRemove.Add(current); continue; }

      CombinedDiscoveryConfig config = targets[current];
      // Targets past their removeTime are skipped but stay in the pool.
      if (config.RemoveTime > 0f && Time.time > config.RemoveTime) continue;

      sqrToSelf = sqrToWalkTo = sqrToLookAt = sqrToPlayer = Single.NaN;

      // Signed square of priority: 3 gives 9, -2 gives -4.
      float priorityFactor = config.priority * config.priority * Mathf.Sign(config.priority);
      // Bounds are tested against the squared distances SelectDistance returns.
      if (config.selfDistance.IsLimiting()) {
        float dist = SelectDistance(config.Target.transform, TargetDistance.Self);
        if (!config.selfDistance.WithinBounds(dist)) continue;
      }
      if (config.playerDistance.IsLimiting()) {
        float dist = SelectDistance(config.Target.transform, TargetDistance.Player);
        if (!config.playerDistance.WithinBounds(dist)) continue;
      }

      if (config.useForWalkTo) {
        float dist = SelectDistance(config.Target.transform, WalkToSelection, TargetType.WalkTo);
        // Lowest score wins. Example: a target at squared distance 25 with priority 0 scores 25,
        // while one at 100 with priority 10 scores 0 and is chosen.
        if (walkToTarget == null || dist-priorityFactor < walkToDistance) {
          walkToTarget = config;
          walkToDistance = dist - priorityFactor;
        }
      }
      if (config.useForLookAt) {
        float dist = SelectDistance(config.Target.transform, LookAtSelection, TargetType.LookAt);
        if (lookAtTarget == null || dist-priorityFactor < lookAtDistance) {
          lookAtTarget = config;
          lookAtDistance = dist - priorityFactor;
        }
      }
    }

    foreach (GameObject cur in toRemove) targets.Remove(cur);
    toRemove.Clear();

    // The setters return early when the choice is unchanged, so events fire only on real changes.
    WalkTo = walkToTarget == null ? null : walkToTarget.Target;
    LookAt = lookAtTarget == null ? null : lookAtTarget.Target;
  }
}
