using UnityEngine;

/// <summary>
/// A target context that may start without a target: by its TargetType it also takes the walk-to
/// or look-at target of the core's TargetHelper, after the argument.
/// </summary>
public class EmptyTargetWightActionContext : TargetWightActionContext {

	public EmptyTargetWightActionContext() {
	}

	public EmptyTargetWightActionContext(GameObject target) : base(target) {
	}

	public EmptyTargetWightActionContext(Vector3 direction) : base(direction) {
	}

	public EmptyTargetWightActionContext(GameObject target, Vector3 direction) : base(target, direction) {
	}

	public override GameObject Target {
		get {
			GameObject target = base.Target;
			if (target != null) {
				return target;
			}

			WightCore core = Action != null ? Action.Core : null;
			if (core == null || !core.IsInitialized) {
				return null;
			}

			TargetHelper targets = core.GetHelper<TargetHelper>();
			if ((TargetType & ContextTargetType.WalkTo) == ContextTargetType.WalkTo && targets.WalkTo != null) {
				return targets.WalkTo;
			}
			if ((TargetType & ContextTargetType.LookAt) == ContextTargetType.LookAt && targets.LookAt != null) {
				return targets.LookAt;
			}
			return null;
		}
	}
}
