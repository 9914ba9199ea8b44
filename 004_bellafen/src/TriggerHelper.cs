/*
 * Tracks which trigger colliders the core is inside, adding them on TRIGGER_ENTER and removing
 * them on TRIGGER_EXIT; non-trigger colliders are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TriggerHelper : WightHelper
{
  /// <summary>
  /// A set, so a repeated enter is stored once and one exit removes it.
  /// </summary>
  protected HashSet<Collider> triggers = new HashSet<Collider>();


  public override void Initialize() {
    base.Initialize();

    events.Consume<TriggerEventArgs>("TRIGGER_ENTER", OnTriggerEnter);
    events.Consume<TriggerEventArgs>("TRIGGER_EXIT", OnTriggerExit);
  }


  protected void OnTriggerEnter(object sender, TriggerEventArgs args) {
    if (args.Collider.isTrigger) triggers.Add(args.Collider);
  }

  protected void OnTriggerExit(object sender, TriggerEventArgs args) {
    if (args.Collider.isTrigger) triggers.Remove(args.Collider);
  }


  /// <summary>
  /// Matches any part of a collider's name, ignoring case, so "water" matches "DeepWater_01";
  /// destroyed colliders are skipped.
  /// </summary>
  public bool IsInTrigger(string name) {
    return triggers.Any(delegate(Collider collider) {
      return collider != null && collider.name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0;
    });
  }

  public bool IsInTrigger(Collider collider) { return triggers.Contains(collider); }
}
