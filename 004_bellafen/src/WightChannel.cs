/*
 * Holds at most one running action and its context per channel, plus the last finished pair.
 * LoadAction fills an open channel and subscribes to the context's ActionFinished. When that event
 * fires, or FinishAction is called with the current action, the pair moves to the last slots, the
 * channel clears and ChannelOpen is raised. CanExecuteAction admits a new action on an open
 * channel, or when the new priority is strictly higher.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class WightChannel : IWightChannelInternal {

	private static WightChannelType[] _allChannelTypes;
	
	public static WightChannelType[] AllChannelTypes {
	
		get {
			if (_allChannelTypes == null) {
				// Built on first access and reused after that; None is filtered out so only real
				// channel types remain.
				_allChannelTypes = SystemExtensions.GetValues<WightChannelType>(WightChannelType.None).Where(
					(t) => t != WightChannelType.None
				).ToArray();
			}
			
			return _allChannelTypes;
		}
	}
	
	/// <summary>
	/// Compares channel types directly and hashes them by their underlying int value.
	/// </summary>
	public static WightChannelTypeComparer ChannelTypeComparer = new WightChannelTypeComparer();

	public bool IsOpen {
		get {
			return action == null;
		}
	}

	// action this channel is executing
	public IWightAction Action {
		get {
			return action;
		}
	}

	// context of the action this character is executing
	public WightActionContext Context {
		get {
			return context;
		}
	}
	
	IWightAction IWightChannelInternal.CurrentAction {
		get {
			return action;
		}
	}

	WightActionContext IWightChannelInternal.CurrentContext {
		get {
			return context;
		}
	}

	IWightAction IWightChannelInternal.LastAction {
		get {
			return lastAction;
		}
	}

	WightActionContext IWightChannelInternal.LastContext {
		get {
			return lastContext;
		}
	}
	
	// representing event like a channel coming open, higher-level systems can react to that
	public event System.EventHandler ChannelOpen;

	public bool CanExecuteAction(IWightAction newAction, WightActionContext newContext) {		
		if (action == null) {
			return true;
		}
		
		// Equal priority does not take over. For example, with priority 2 running, a new context
		// at 2 is refused and one at 3 is accepted.
		if (context.Priority < newContext.Priority) {
			return true;
		}
		
		return false;
	}

	protected IWightAction action;
	protected WightActionContext context;

	protected IWightAction lastAction;
	protected WightActionContext lastContext;

	// aborts current action, returns whether the channel is free for a new action
	public bool FinishAction() {
		// Only an executing action is asked to finish. The channel counts as free only if action
		// is null afterwards, e.g. when Finish led HandleActionFinished to clear it.
		if (action != null && context.State == WightActionState.Executing) {
			action.Finish(context);
		}

		return action == null;
	}

	public void LoadAction(IWightAction newAction, WightActionContext newContext) {
		// A busy channel ignores the load without any signal, so callers should check IsOpen or
		// finish the current action first.
		if (action != null) {
			return;
		}
		
		action = newAction;
		context = newContext;

		context.ActionFinished += HandleActionFinished;
	}

	protected void HandleActionFinished(object sender, EventArgs args) {
		WightActionContext actionContext = (WightActionContext)sender;
		// Unsubscribing first means each context notifies this channel at most once.
		actionContext.ActionFinished -= HandleActionFinished;

		// A context that is no longer current is only unsubscribed; the current pair is left
		// alone.
		if (context == actionContext) {
			lastAction = action;
			lastContext = context;

			action = null;
			context = null;

			if (ChannelOpen != null) {
				ChannelOpen(this, null);
			}
		}
	}

	// called by actions when they're finished to clear the channel
	public bool FinishAction(IWightAction finishAction) {
		if (action == finishAction) {
			WightActionContext finishContext = context;
			action.Finish(context);

			// The finished event may already have cleared the channel.
			if (context != finishContext) {
				return true;
			}
			
			lastAction = action;
			lastContext = context;
			
			action = null;
			context = null;

			if (ChannelOpen != null) {
				ChannelOpen(this, null);
			}
			
			return true;
		}

		return false;
	}
}

public struct WightChannelTypeComparer: IEqualityComparer<WightChannelType> {
	public bool Equals(WightChannelType x, WightChannelType y) {
		return x == y;
	}
	
	public int GetHashCode(WightChannelType x) {
		return (int)x;
	}
}
