/*
 * Drives the joint helper by name. "attach:Name" creates a hinge joint called Name or reconnects
 * the existing one, "detach:Name" removes it, and "isattached:Name" succeeds only while such a
 * joint exists.
 */
#pragma warning disable 0168

using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Action that interacts with a joint helper's ability to confirm its present, or
/// update its target or connection.
/// </summary>
public class JointAction : WightHeadlessAction {
	[Helper]
	protected JointHelper joints;

	public enum Task {
		Attach,
		Detach,
		IsAttached
	};

	public JointAction(WightCore core, WightModule module = null)
		: base(core, module) {
		this.Type = "Joint";
		this.contextType = typeof(JointActionContext);
	}

	public override WightActionContext CreateContext(string type, IWightComponent callingComponent,
		params object[] parameters) {
		string[] joint = InternalWightActionProvider.ParseActionType(type);

		if(joint.Length != 2) {
			return null;
		}

		// Any leading word other than "detach" or "isattached" falls back to Attach.
		string cmd = joint[0].ToLower();
		Task task = Task.Attach;

		if(cmd == "detach") {
			task = Task.Detach;
		}
		else if(cmd == "isattached") {
			task = Task.IsAttached;
		}

		// Only an Attach call with exactly one GameObject parameter keeps it, giving (target,
		// name, task) for the three-argument context. Every other call drops the caller's
		// parameters and uses (name, task).
		if(task != Task.Attach ||
			 parameters.Length != 1 || !(parameters[0] is GameObject)) {
			parameters = new object[] {
				joint[1],
				task
			};
		}
		else {
			parameters = parameters.Concat(new object[] {
				joint[1],
				task
			}).ToArray();
		}

		return base.CreateContext(type, callingComponent, parameters);
	}

	public override bool CanExecute(WightActionContext context) {
		var ctx = context as JointActionContext;
		// Attach and Detach are always allowed; only IsAttached is gated on the joint being
		// present.
		return (ctx.ActionTask != Task.IsAttached || joints.HasJoint(ctx.Name));
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);
		var ctx = context as JointActionContext;
		// IsAttached does nothing here beyond completing, since CanExecute already made its check.
		if(ctx.ActionTask == Task.Attach) {
			if(!joints.HasJoint(ctx.Name)) {
				joints.AddJoint<HingeJoint>(ctx.Name, ctx.Target);
			}
			else {
				joints.UpdateConnection(ctx.Name, ctx.Target);
			}
		}
		else if(ctx.ActionTask == Task.Detach) {
			joints.RemoveJoint(ctx.Name);
		}
		Complete(context);
	}

	new public class JointActionContext : EmptyTargetWightActionContext {
		public JointActionContext(string name, Task task) {
			this.Name = name;
			this.ActionTask = task;
		}

		public JointActionContext(GameObject target, string name, Task task)
			: base(target) {
			this.Name = name;
			this.ActionTask = task;
		}

		public string Name { get; protected set; }
		public Task ActionTask { get; protected set; }
	}
}
