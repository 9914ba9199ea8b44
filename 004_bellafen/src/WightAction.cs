using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// An action component: registered by its type name with its module (or the core when it has no
/// module) while enabled, so that Core.ExecuteAction("type:argument", ...) finds it. A call makes
/// a context of contextType from the call's parameters; Execute starts it, and Complete or Abort
/// (or Finish, from the channel) ends it.
/// </summary>
public class WightAction : WightComponent, IWightAction {
	public string type;
	public string soundName;
	public WightChannelType channels;
	public int priority;

	protected System.Type contextType = typeof(WightActionContext);

	private bool registeredAction;

	public string Type {
		get { return type; }
	}

	public WightChannelType Channels {
		get { return channels; }
	}

	public int Priority {
		get { return priority; }
	}

	/// <summary>
	/// The name part of a call: "walk:3" gives "walk".
	/// </summary>
	public static string ActionType(string type) {
		if (type == null) {
			return null;
		}
		int index = type.IndexOf(':');
		return index < 0 ? type : type.Substring(0, index);
	}

	/// <summary>
	/// The argument part of a call: "walk:3" gives "3"; null without one.
	/// </summary>
	public static string ActionArgument(string type) {
		if (type == null) {
			return null;
		}
		int index = type.IndexOf(':');
		return index < 0 ? null : type.Substring(index + 1);
	}

	protected IWightModule Owner {
		get { return Module != null ? (IWightModule)Module : Core; }
	}

	protected override void Register() {
		base.Register();

		if (CoreIsValid && !registeredAction && !string.IsNullOrEmpty(Type)) {
			registeredAction = true;
			Owner.RegisterAction(this);
		}
	}

	protected override void Unregister() {
		base.Unregister();

		if (registeredAction && Core != null) {
			registeredAction = false;
			Owner.RemoveAction(this);
		}
	}

	public virtual WightActionContext CreateContext(string type, IWightComponent callingComponent, params object[] parameters) {
		return CreateContext(this, contextType, type, callingComponent, parameters);
	}

	/// <summary>
	/// Makes the context of an action's call: the contextType fitted to the call's parameters, and
	/// the call's type, caller and the action's module, channels and priority.
	/// </summary>
	public static WightActionContext CreateContext(IWightAction action, System.Type contextType, string type, IWightComponent callingComponent, object[] parameters) {
		WightActionContext context = CreateContextOfType(contextType, parameters);
		if (context == null) {
			return null;
		}

		context.Type = type;
		context.Parameters = parameters;
		context.CallingComponent = callingComponent;
		context.Action = action;
		context.Module = action.Module;
		context.Channels = action.Channels;
		context.Priority = action.Priority;
		return context;
	}

	public virtual bool CanExecute(WightActionContext context) {
		return true;
	}

	/// <summary>
	/// Overrides call this first: it marks the context as executing.
	/// </summary>
	public virtual void Execute(WightActionContext context) {
		((IWightActionContextInternal)context).ExecutionStarted();
	}

	/// <summary>
	/// Asked by the channel to end the action early (a stronger action takes the channel, the
	/// wight is picked up): the action is aborted.
	/// </summary>
	public virtual void Finish(WightActionContext context) {
		Abort(context);
	}

	/// <summary>
	/// Runs once when the context ends, successful or not.
	/// </summary>
	protected virtual void Cleanup(WightActionContext context, bool successful) {
	}

	/// <summary>
	/// Ends the context successfully. Returns the context of what follows it: the chain it is part
	/// of, while that still runs (its next part gets followUpActionParameters); else null.
	/// </summary>
	protected WightActionContext Complete(WightActionContext context) {
		Stop(context, true);

		MetaWightActionContext chain = context.CallingContext as MetaWightActionContext;
		if (chain != null && chain.IsExecuting) {
			return chain;
		}
		return null;
	}

	protected void Abort(WightActionContext context) {
		Stop(context, false);
	}

	private void Stop(WightActionContext context, bool successful) {
		if (context.HasFinished) {
			return;
		}
		Cleanup(context, successful);
		((IWightActionContextInternal)context).ExecutionStopped(successful);
	}

	/// <summary>
	/// Makes a context of the given type with the constructor that takes the most of the call's
	/// parameters (in order); without a type, a plain context that takes none.
	/// </summary>
	public static WightActionContext CreateContextOfType(System.Type contextType, object[] parameters) {
		if (contextType == null || contextType == typeof(WightActionContext)) {
			return new WightActionContext();
		}

		parameters = parameters ?? new object[0];

		ConstructorInfo best = null;
		object[] bestArgs = null;
		foreach (ConstructorInfo ctor in contextType.GetConstructors()) {
			ParameterInfo[] infos = ctor.GetParameters();
			if (infos.Length > parameters.Length || (best != null && infos.Length <= bestArgs.Length)) {
				continue;
			}

			object[] args = new object[infos.Length];
			bool fits = true;
			for (int i = 0; i < infos.Length && fits; i++) {
				fits = TryConvert(parameters[i], infos[i].ParameterType, out args[i]);
			}

			if (fits) {
				best = ctor;
				bestArgs = args;
			}
		}

		if (best == null) {
			return null;
		}
		return (WightActionContext)best.Invoke(bestArgs);
	}

	private static bool TryConvert(object value, System.Type to, out object result) {
		result = value;
		if (value == null) {
			return !to.IsValueType;
		}
		if (to.IsInstanceOfType(value)) {
			return true;
		}
		// Numbers are passed loosely ("turn", dir, 0 for a float), as Unity's scripts do.
		if (to.IsPrimitive && value.GetType().IsPrimitive && to != typeof(bool) && !(value is bool)) {
			result = Convert.ChangeType(value, to);
			return true;
		}
		return false;
	}
}
