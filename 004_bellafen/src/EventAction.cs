/*
 * Fires a named event through the event helper. "trigger:Name" becomes an EventActionContext
 * holding Name; running it fires that event, with this action as the second argument, and then
 * completes.
 */
#pragma warning disable 0168

using System;
using UnityEngine;

/// <summary>
/// Action that fires events to connected helpers.
/// </summary>
public class EventAction : WightHeadlessAction {
	[Helper]
	protected EventHelper events;

	public EventAction(WightCore core, WightModule module = null)
		: base(core, module) {
		this.Type = "Event";
		this.contextType = typeof(EventActionContext);
	}

	public override WightActionContext CreateContext(string callingType, IWightComponent callingComponent, params object[] parameters) {
		string[] type = InternalWightActionProvider.ParseActionType(callingType);

		// Exactly one name must follow the colon, so "trigger" alone or "trigger:a:b" is rejected.
		if(type.Length != 2) {
			return null;
		}

		// Caller parameters are replaced, so only the event name reaches the context constructor.
		parameters = new object[] {
			type[1]
		};

		return base.CreateContext(callingType, callingComponent, parameters);
	}

	public override void Execute(WightActionContext context) {
		base.Execute(context);

		EventActionContext ctx = context as EventActionContext;

		events.Fire(ctx.EventName, this, null);

		Complete(context);
	}

	new public class EventActionContext : WightActionContext {
		public EventActionContext(string eventName) {
			this.EventName = eventName;
		}

		public string EventName { get; protected set; }
	}
}
