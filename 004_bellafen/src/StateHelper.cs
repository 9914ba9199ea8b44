/*
 * Keeps a case-insensitive registry of named states and switches the current one, loading and
 * unloading each state's enabled modules through the module helper. LoadState compares the old and
 * new module sets by identifier. It plays exit, enter and looping state sounds, and announces the
 * change on both the local and global STATE_CHANGED events. Each module loaded through LoadModule
 * is gated by its config's combined restriction, whose events unload the module when it takes
 * effect and reload it when revoked. The looping state sound is kept so it can be replayed
 * whenever the core is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StateHelper : WightHelper
{
  public IEnumerable<WightState> States { get { return states.Values; } }
  public WightState CurrentState { get { return currentState; } }

  protected EventPublication<StateChangedEventArgs> StateChanged;

  /// <summary>
  /// Keys ignore case, so "Idle" and "idle" name the same state.
  /// </summary>
  protected Dictionary<string, WightState> states =
    new Dictionary<string, WightState>(StringComparer.OrdinalIgnoreCase);
  protected WightState currentState;
  /// <summary>
  /// Once LoadState sets this, later LoadState calls return at their first check; nothing in this
  /// class clears it.
  /// </summary>
  protected bool stateLocked;
  /// <summary>
  /// Looping sound of the current state; stopped on exit and replayed by OnCoreEnable.
  /// </summary>
  protected SoundDef stateSound;

  [Helper]
  protected ModuleHelper modules;
  [Helper]
  protected SoundHelper sounds;
  

  public override void Initialize() {
    base.Initialize();

    Core.CoreEnabled += OnCoreEnable;

    StateChanged = events.Publish<StateChangedEventArgs>("STATE_CHANGED",
      StateChanged);
  }

  protected void OnCoreEnable(object sender, EventArgs args) {
    if (this.stateSound != null)
      this.sounds.Play(this.stateSound);
  }


  public void RegisterState(WightState state) {
    // The first state registered under a name wins; later duplicates are ignored rather than
    // replacing it.
    if (states.ContainsKey(state.stateName)) return;
    states[state.stateName] = state;
  }

  public void RemoveState(WightState state) { states.Remove(state.stateName); }
  public bool HasState(string stateName) { return states.ContainsKey(stateName); }

  public WightState GetState(string stateName) {
    if (!states.ContainsKey(stateName)) return null;
    return states[stateName];
  }

  /// <summary>
  /// Loads a module added to a state at runtime, but only when that state is current and the
  /// identifier isn't loaded yet; other states pick it up on their next LoadState.
  /// </summary>
  public void AddedModule(WightState state, WightState.StateModuleConfig config) {
    if (CurrentState != state) return;
    if (!modules.IsModuleLoaded(config.Identifier)) LoadModule(config);
  }

  /// <summary>
  /// Only prepares modules; nothing is loaded and the current state is untouched.
  /// </summary>
  public void PrepareState(string stateName) {
    if (!states.ContainsKey(stateName)) return;
    foreach (WightState.StateModuleConfig config in states[stateName].modules) {
      if (!config.enabled || config.module == null) continue;
      modules.PrepareModule(config.Identifier, config.module);
    }
  }

  public void LoadState(string stateName, bool lockState=false) {
    if (stateLocked) return;
    if (!states.ContainsKey(stateName)) return;
    // The lock is taken before the same-state check, so calling this for the current state with
    // lockState true still locks it.
    stateLocked = lockState;
    // Re-entering the current state does nothing: no module changes, sounds or events.
    if (states[stateName] == currentState) return;

    WightState oldState = currentState;

    Dictionary<string, WightModule> oldModules = new Dictionary<string, WightModule>();
    if (currentState != null) {
      foreach (WightState.StateModuleConfig config in currentState.modules) {
        if (!config.enabled || config.module == null) continue;
        oldModules[config.Identifier] = config.module;
      }
    }

    Dictionary<string, WightModule> mustHaveModules = new Dictionary<string, WightModule>();
    foreach (WightState.StateModuleConfig config in states[stateName].modules) {
      if (!config.enabled || config.module == null) continue;
      mustHaveModules[config.Identifier] = config.module;
    }


    // Modules are matched by identifier: going from {A, B} to {B, C} unloads A, leaves B loaded
    // and later loads C.
    if (currentState != null) {
      foreach (WightState.StateModuleConfig config in currentState.modules) {
        if (!config.enabled || config.module == null) continue;
        if (!mustHaveModules.ContainsKey(config.Identifier)) {
          UnloadModule(config);
          continue;
        }
      }

      sounds.PlaySuffixed("Exit", "State"+currentState.stateName, "State");
      // The looping sound of the old state must stop here, since the new state starts its own
      // below.
      sounds.Stop(stateSound);
      stateSound = null;
    }

    Core.initialState = stateName;
    currentState = states[stateName];

    // Only identifiers absent from the old state are loaded, so shared modules keep running across
    // the switch.
    foreach (WightState.StateModuleConfig config in currentState.modules) {
      if (!config.enabled || config.module == null) continue;
      if (!oldModules.ContainsKey(config.Identifier)) LoadModule(config);
    }


    sounds.PlaySuffixed("Enter", "State"+currentState.stateName, "State");
    // The returned handle is kept so the next switch can stop it and OnCoreEnable can replay it.
    stateSound = sounds.Play("State"+currentState.stateName, "State");

    // The old name is null on the first load, when no state was current.
    StateChangedEventArgs stateChangedArgs = 
      new StateChangedEventArgs(oldState != null ? oldState.stateName : null,
      currentState != null ? currentState.stateName : null);
    StateChanged.Fire(this, stateChangedArgs);
    GlobalEvents.Bus.Fire("STATE_CHANGED", Core, stateChangedArgs);
  }

  /// <summary>
  /// Loads the state's modules directly through the module helper, without restrictions, without
  /// unloading anything and without changing the current state.
  /// </summary>
  public void LoadStateAdditive(string stateName) {
    if (!states.ContainsKey(stateName)) return;
    foreach (WightState.StateModuleConfig config in states[stateName].modules) {
      if (!config.enabled || config.module == null) continue;
      modules.LoadModule(config.Identifier, config.module);
    }
  }

  /// <summary>
  /// Collects the module's own restrictions and the config's extra ones into the config's combined
  /// restriction, listens to it, and loads the module only if that restriction is not in effect
  /// right now.
  /// </summary>
  public void LoadModule(WightState.StateModuleConfig config) {
    List<WightModuleRestriction> restrictions = config.module.LoadRestrictions();
    if (restrictions != null && restrictions.Count > 0) {
      foreach (WightModuleRestriction restriction in restrictions)
        config.metaRestriction.AddRestriction(restriction);
    }
    if (config.restrictions != null && config.restrictions.Count > 0) {
      foreach (WightModuleRestriction restriction in config.restrictions)
        config.metaRestriction.AddRestriction(restriction);
    }

    config.metaRestriction.RestrictionEffected += OnRestrictionEffected;
    config.metaRestriction.RestrictionRevoked += OnRestrictionRevoked;
    if (!config.metaRestriction.IsInEffect) {
      WightModule module = modules.LoadModule(config.Identifier, config.module);
      if (module != null && config.metaRestriction != null)
        config.metaRestriction.ModuleLoaded(module);
    }
  }

  /// <summary>
  /// Detaches the restriction listeners before unloading so a later restriction change can't reload
  /// this module.
  /// </summary>
  public void UnloadModule(WightState.StateModuleConfig config) {
    if (config.metaRestriction != null) {
      config.metaRestriction.RestrictionEffected -= OnRestrictionEffected;
      config.metaRestriction.RestrictionRevoked -= OnRestrictionRevoked;
    }
    modules.UnloadModule(config.Identifier);
  }

  /// <summary>
  /// Unloads through the module helper directly, not UnloadModule, so the listeners stay attached
  /// and a later revocation can load the module again; restrictions that belong to no current-state
  /// config are ignored.
  /// </summary>
  protected void OnRestrictionEffected(WightModuleRestriction sender) {
    WightState.StateModuleConfig config = null;
    foreach (WightState.StateModuleConfig tempConfig in currentState.modules) {
      if (tempConfig.metaRestriction == sender) {
        config = tempConfig;
        break;
      }
    }
    if (config == null) return;
    modules.UnloadModule(config.Identifier);
  }
  /// <summary>
  /// Reloads the module whose restriction was lifted and tells the restriction which instance is
  /// now loaded.
  /// </summary>
  protected void OnRestrictionRevoked(WightModuleRestriction sender) {
    WightState.StateModuleConfig config = null;
    foreach (WightState.StateModuleConfig tempConfig in currentState.modules) {
      if (tempConfig.metaRestriction == sender) {
        config = tempConfig;
        break;
      }
    }
    if (config == null) return;
    WightModule module = modules.LoadModule(config.Identifier, config.module);
    if (module != null && config.metaRestriction != null)
      config.metaRestriction.ModuleLoaded(module);
  }
}
