/*
 * Carries a target change for one target kind, holding the old and new objects, with Target
 * returning the new one for ITargetEventArgs users.
 */
using System;
using UnityEngine;

public class TargetChangedEventArgs : EventArgs, ITargetEventArgs
{
  public TargetHelper.TargetType Type { get; protected set; }
  public GameObject OldTarget { get; protected set; }
  public GameObject NewTarget { get; protected set; }
  public GameObject Target { get { return NewTarget; } }

  public TargetChangedEventArgs(TargetHelper.TargetType type, GameObject oldTarget,
    GameObject newTarget)
  {
    Type = type;
    OldTarget = oldTarget;
    NewTarget = newTarget;
  }
}
