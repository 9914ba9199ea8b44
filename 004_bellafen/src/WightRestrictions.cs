//Restrictions
[System.Serializable]
public class EventRestriction : WightModuleRestriction
{
  /// <summary>
  /// When true the restriction starts lifted, since IsInEffect begins as its negation.
  /// </summary>
  public bool enabledAtStart;
  /// <summary>
  /// When non-empty, this event name is used instead of the mapping for listenFor.
  /// </summary>
  public string listenForName;
  public WightEventTypes listenFor;
  public bool toggle;
  public bool triggerOnlyOnce;
  /// <summary>
  /// Seconds before an event's effect is reversed; infinity means it stays.
  /// </summary>
  public float duration = float.PositiveInfinity;


  /// <summary>
  /// Set by the first event so triggerOnlyOnce can ignore the rest.
  /// </summary>
  protected bool triggered;
  protected uint coroutineId; //Only allow one coroutine at a time

  private bool _inEffect;



  public override void Initialize(WightCore core) {
    base.Initialize(core);
    IsInEffect = !enabledAtStart;
    events.Consume(string.IsNullOrEmpty(listenForName) ?
      WightEvents.typeMapping[listenFor] : listenForName,
      new System.EventHandler(OnEvent), typeof(System.EventHandler), true);
  }


  public void OnEvent(object sender, System.EventArgs args) {
    if (triggerOnlyOnce && triggered) return;
    triggered = true;
    Trigger();
    if (!float.IsInfinity(duration)) Core.StartCoroutine(RestrictionCoroutine());
  }

  /// <summary>
  /// Without toggle, an event sets the state to enabledAtStart and the timed switch-back sets the
  /// opposite; with toggle both flip it. Effected and revoked are raised only on a real change.
  /// Example: enabledAtStart false starts in effect, an event lifts it (revoked), and after
  /// duration it takes effect again.
  /// </summary>
  protected void Trigger(bool switchBack=false) {
    bool oldState = IsInEffect;
    if (toggle) IsInEffect = !IsInEffect;
    else if (!switchBack) IsInEffect = enabledAtStart;
    else IsInEffect = !enabledAtStart;

    if (IsInEffect && !oldState) TriggerRestrictionEffected();
    else if (!IsInEffect && oldState) TriggerRestrictionRevoked();
  }


  protected System.Collections.IEnumerator RestrictionCoroutine() {
    // Each new coroutine bumps the id, so only the latest one reverses the state; earlier ones see
    // a newer id and quit.
    uint myId = ++coroutineId;
    yield return new UnityEngine.WaitForSeconds(duration);
    if (myId != coroutineId) yield break;
    Trigger(true);
  }

  public override bool IsInEffect { get { return _inEffect; } protected set { _inEffect = value; } }
}




[System.Serializable]
public class FeatureRestriction : WightModuleRestriction
{
  public string featureName;
  public bool featureDisablesModule;

  [Helper]
  protected FeatureHelper features;

  private bool _inEffect;


  public override void Initialize(WightCore core) {
    base.Initialize(core);

    // In effect when the feature's enabled state equals featureDisablesModule: with it set an
    // enabled feature restricts, and without it a disabled one does.
    if (features.IsEnabled(featureName)) IsInEffect = featureDisablesModule;
    else IsInEffect = !featureDisablesModule;

    events.Consume<FeatureEventArgs>("FEATURE_STATE_CHANGED",
      OnFeatureChanged);
  }

  protected void OnFeatureChanged(object sender, FeatureEventArgs args) {
    if (!args.Feature.EqualsIgnoreCase(featureName)) return;
    IsInEffect = args.IsEnabled == featureDisablesModule;
    // Raises effected or revoked on every matching event, even when the state didn't change.
    if (IsInEffect) TriggerRestrictionEffected();
    else TriggerRestrictionRevoked();
  }

  public override bool IsInEffect { get { return _inEffect; } protected set { _inEffect = value; } }
}



[System.Serializable]
public class HitpointsRestriction : WightModuleRestriction
{
  /// <summary>
  /// In effect whenever hitpoints fall outside min..max; the infinite defaults never restrict.
  /// </summary>
  public float minHitpoints = float.NegativeInfinity;
  public float maxHitpoints = float.PositiveInfinity;
  public bool usePlayersHitpoints;

  private bool _inEffect;


  public override void Initialize(WightCore core) {
    base.Initialize(core);

    // On the player's own core with usePlayersHitpoints, it returns before reading hitpoints or
    // subscribing.
    if (usePlayersHitpoints && Reference.Player == Core.gameObject) return;
    
    WightCore checkCore = Core;
    // Falls back to this core when there is no player or the player has no WightCore.
    if (usePlayersHitpoints) {
      if (Reference.Player != null)
        checkCore = Reference.Player.GetComponent<WightCore>();
      if (checkCore == null) checkCore = Core;
    }

    HitpointsHelper hitpointsHelper = checkCore.GetHelper<HitpointsHelper>();
    IsInEffect = CheckInEffect(hitpointsHelper.Hitpoints);

    EventBus bus = events.Bus;
    // Player changes are heard on the global bus and filtered by sender in OnHitpointsChanged.
    if (usePlayersHitpoints) bus = GlobalEvents.Bus;
    bus.Consume<HitpointsEventArgs>("HITPOINTS_DECREASED", OnHitpointsChanged);
    bus.Consume<HitpointsEventArgs>("HITPOINTS_INCREASED", OnHitpointsChanged);
  }

  protected void OnHitpointsChanged(object sender, HitpointsEventArgs args) {
    if (usePlayersHitpoints) {
      WightCore core = sender as WightCore;
      if (Reference.Player != core.gameObject) return;
    }

    bool newState = CheckInEffect(args.NewHitpoints);
    if (newState != IsInEffect) {
      IsInEffect = newState;
      if (IsInEffect) TriggerRestrictionEffected();
      else TriggerRestrictionRevoked();
    }
  }


  protected bool CheckInEffect(int hitpoints) {
    // Example: with min 10 and max 100, 5 and 120 restrict while 50 does not.
    return hitpoints < minHitpoints || hitpoints > maxHitpoints;
  }

  public override bool IsInEffect { get { return _inEffect; } protected set { _inEffect = value; } }
}



[System.Serializable]
public class PickupSlotRestriction : WightModuleRestriction
{
  public PickupHelper.PickupSlot pickupSlot;
  public bool needsToBeEmpty;
  public string needsRelation; //Name, Alias or Identity - empty means "All".

  private bool _inEffect;

  [Helper]
  protected PickupHelper pickups;

  public override void Initialize(WightCore core) {
    base.Initialize(core);

    IsInEffect = CheckInEffect();

    events.Consume<PickupEventArgs>("PICKED_UP", OnPickup);
    events.Consume<PickupEventArgs>("DROPPED", OnDrop);
  }

  /// <summary>
  /// Pickup and drop both recheck the slot and raise an event only when the result changes.
  /// </summary>
  protected void OnPickup(object sender, PickupEventArgs args) {
    if (args.Slot != pickupSlot) return;
    bool newState = CheckInEffect();
    if (newState != IsInEffect) {
      IsInEffect = newState;
      if (IsInEffect) TriggerRestrictionEffected();
      else TriggerRestrictionRevoked();
    }
  }

  protected void OnDrop(object sender, PickupEventArgs args) {
    if (args.Slot != pickupSlot) return;
    bool newState = CheckInEffect();
    if (newState != IsInEffect) {
      IsInEffect = newState;
      if (IsInEffect) TriggerRestrictionEffected();
      else TriggerRestrictionRevoked();
    }
  }

  /// <summary>
  /// An empty slot restricts unless needsToBeEmpty. A held object without the required relation
  /// always restricts. Otherwise it restricts only when the slot had to be empty.
  /// </summary>
  protected bool CheckInEffect() {
    UnityEngine.GameObject object_ = pickups.GetPickup(pickupSlot);
    if (object_ == null) return !needsToBeEmpty;
    if (!string.IsNullOrEmpty(needsRelation) &&
      !Relations.Is(object_, needsRelation)) return true;
    return needsToBeEmpty;
  }

  public override bool IsInEffect { get { return _inEffect; } protected set { _inEffect = value; } }
}
