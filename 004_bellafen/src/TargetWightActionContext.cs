using UnityEngine;

/// <summary>
/// A context aimed at something: a target object passed as argument, or a direction. The
/// direction to a target is taken from the core's position, so it keeps its length.
/// </summary>
public class TargetWightActionContext : WightActionContext {

	public TargetWightActionContext() {
		TargetType = ContextTargetType.Argument;
	}

	public TargetWightActionContext(GameObject target) : this() {
		ContextTarget = target;
	}

	public TargetWightActionContext(Vector3 direction) : this() {
		ContextDirection = direction;
	}

	public TargetWightActionContext(GameObject target, Vector3 direction) : this() {
		ContextTarget = target;
		ContextDirection = direction;
	}

	/// <summary>
	/// The target passed as argument.
	/// </summary>
	public GameObject ContextTarget { get; set; }

	/// <summary>
	/// The direction passed as argument, if any.
	/// </summary>
	public Vector3? ContextDirection { get; set; }

	/// <summary>
	/// Which targets the context may use; a plain target context only knows its argument.
	/// </summary>
	public ContextTargetType TargetType { get; set; }

	public virtual GameObject Target {
		get {
			if ((TargetType & ContextTargetType.Argument) == ContextTargetType.Argument) {
				return ContextTarget;
			}
			return null;
		}
	}

	public bool HasTarget {
		get { return Target != null; }
	}

	public bool HasDirection {
		get { return HasTarget || ContextDirection.HasValue; }
	}

	/// <summary>
	/// The direction from the executing action's core.
	/// </summary>
	public Vector3 Direction {
		get { return GetDirection(Action != null ? Action.Core : null); }
	}

	/// <summary>
	/// From the core to the target if there is one, else the direction argument; zero without
	/// either.
	/// </summary>
	public Vector3 GetDirection(WightCore core) {
		GameObject target = Target;
		if (target != null && core != null) {
			return target.transform.position - core.transform.position;
		}
		if (ContextDirection.HasValue) {
			return ContextDirection.Value;
		}
		return Vector3.zero;
	}
}
