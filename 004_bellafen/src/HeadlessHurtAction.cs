/*
 * Applies a typed hurt to a GameObject target. "hurt:Type" names a HurtType, and running the
 * action calls Hurt.Apply with the core, the target and that type, then completes.
 */
#pragma warning disable 0168

using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Action that applies hurt to various system types.
/// </summary>
public class HeadlessHurtAction : WightHeadlessAction {
	public HeadlessHurtAction(WightCore core, WightModule module = null)
		: base(core, module) {
		this.Type = "hurt";
		this.contextType = typeof(HeadlessHurtActionContext);
	}

	public override WightActionContext CreateContext(string callingType, IWightComponent callingComponent,
		params object[] parameters) {
		if(!(parameters[0] is GameObject)) {
			return null;
		}

		string[] hurt = InternalWightActionProvider.ParseActionType(callingType);

		if(hurt.Length != 2) {
			return null;
		}

		HurtType type = default(HurtType);

		// Enum.Parse ignores case here and throws on an unknown name; that exception is caught and
		// becomes a rejection. Enum.Parse also accepts a numeric string.
		try {
			type = (HurtType)Enum.Parse(typeof(HurtType), hurt[1], true);
		}
		catch (Exception) {
			return null;
		}

		// The type is appended after the caller's parameters, so a single GameObject parameter
		// yields (target, type) for the context constructor.
		return base.CreateContext(callingType, callingComponent,
			parameters.Append(type).ToArray());
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);

		HeadlessHurtActionContext hurtCtx = context as HeadlessHurtActionContext;

		Hurt.Apply(Core, hurtCtx.Target, hurtCtx.HurtType);

		Complete(context);
	}

	new public class HeadlessHurtActionContext : WightActionContext {
		public HeadlessHurtActionContext(GameObject tgt, HurtType type) {
			this.Target = tgt;
			this.HurtType = type;
		}

		public GameObject Target { get; protected set; }
		public HurtType HurtType { get; protected set; }
	}
}
