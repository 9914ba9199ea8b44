using UnityEngine;

/// <summary>
/// Event arguments that name a target object, which listeners such as EventBehavior pass on to
/// the action they run.
/// </summary>
public interface ITargetEventArgs
{
    GameObject Target { get; }
}
