using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region Delegates

/// <summary>
/// The arguments of the ExecuteAction event.
/// </summary>
public class ExecuteActionEventArgs : System.EventArgs {
    /// <summary>
    /// Instantiate a new argument object.
    /// </summary>
    public ExecuteActionEventArgs(IWightAction action, WightActionContext context) {
        Action = action;
        Context = context;
    }
    /// <summary>
    /// The action that is executed.
    /// </summary>
    public IWightAction Action { get; protected set; }

    /// <summary>
    /// The context of the action.
    /// </summary>
    public WightActionContext Context { get; protected set; }
}
#endregion

/// <summary>
/// The logic of the ActionHelper.
/// </summary>
public class ActionHelper : WightHelper {
    #region Variables

    /// <summary>
    /// Fires before an action is executed.
    /// </summary>
    protected EventPublication<ExecuteActionEventArgs> OnExecuteAction;

    protected HashSet<IWightActionProvider> actionProviders = new HashSet<IWightActionProvider>();
    /// <summary>
    /// Channels are created on demand the first time an action uses them, so a missing key means
    /// the channel is open.
    /// </summary>
    protected Dictionary<WightChannelType, WightChannel> channels = new Dictionary<WightChannelType, WightChannel>(WightChannel.ChannelTypeComparer);

    protected List<QueuedAction> queue = new List<QueuedAction>();
    protected List<QueuedAction> loopList = new List<QueuedAction>();
    
    private static char[] whitespaceSplit = new[] { ' ' };

    /// <summary>
    /// Gets the channel instances.
    /// </summary>
    public Dictionary<WightChannelType, WightChannel> Channels { get { return channels; } }

    #endregion
    #region Construction

    /// <summary>
    /// Initialize the helper.
    /// </summary>
    public override void Initialize() {
        base.Initialize();

        OnExecuteAction = events.Publish<ExecuteActionEventArgs>("EXECUTE_ACTION", OnExecuteAction);

        StartLateFixedUpdate();

        // The coroutine ends when the core is disabled or deactivated, so it has to be restarted
        // whenever the core is enabled again.
        Core.CoreEnabled += (sender, e) => {
            StartLateFixedUpdate();
        };
    }
    #endregion
    #region Processing

    /// <summary>
    /// Start the coroutine that calls LateFixedUpdate().
    /// </summary>
    protected void StartLateFixedUpdate() {
        // Because LateFixedUpdate is not an officially recognized method, we need
        // to manually call it after all FixedUpdates have been called
        Core.StartCoroutine(LateFixedUpdateCoroutine());
    }

    /// <summary>
    /// The coroutine that calls LateFixedUpdate after FixedUpdate.
    /// </summary>
    /// <returns>The coroutine</returns>
    IEnumerator LateFixedUpdateCoroutine() {
        // The loop exits once the core is inactive, which stops queue processing until
        // StartLateFixedUpdate is called again.
        while (Core.enabled && Core.gameObject.activeInHierarchy) {
            yield return new WaitForFixedUpdate();
            LateFixedUpdate();
        }
    }

    /// <summary>
    /// Execute queued actions.
    /// </summary>
    /// <remarks>
    /// Here happens the logic of overwriting and multipart actions.
    /// </remarks>
    protected void LateFixedUpdate() {
        ExecuteQueuedActions();
    }
    #endregion
    #region Actions

    /// <summary>
    /// Register an action provider.
    /// </summary>
    public void RegisterActionProvider(IWightActionProvider provider) {
        actionProviders.Add(provider);
    }

    /// <summary>
    /// Remove an action provider
    /// </summary>
    public void RemoveActionProvider(IWightActionProvider provider) {
        actionProviders.Remove(provider);
    }

    /// <summary>
    /// Find an action.
    /// </summary>
    /// <param name="type">The type of the action you're looking for</param>
    public IWightAction FindAction(string type) {

        // Providers are kept in a hash set, so when several of them answer to the same name, which
        // one wins is not defined.
        foreach (var provider in actionProviders) {
            var action = provider.GetAction(type, Core);
            if (action != null) {
                return action;
            }
        }

        return null;
    }

    /// <summary>
    /// Execute an action.
    /// </summary>
    /// <param name="type">The type of the action to execute</param>
    /// <param name="parameters">The parameters to the action</param>
    /// <returns>The context representing the execution of the action</returns>
    public WightActionContext ExecuteAction(string type, params object[] parameters) {
        return ExecuteAction(type, null, null, parameters);
    }

    /// <summary>
    /// Execute an action.
    /// </summary>
    /// <param name="type">The type of the action to execute</param>
    /// <param name="callingComponent">The calling component</param>
    /// <param name="parameters">The parameters to the action</param>
    /// <returns>The context representing the execution of the action</returns>
    public WightActionContext ExecuteAction(string type, IWightComponent callingComponent, params object[] parameters) {
        return ExecuteAction(type, null, callingComponent, parameters);
    }
    /// <summary>
    /// Execute an action.
    /// </summary>
    /// <param name="type">The type of the action to execute</param>
    /// <param name="callingContext">The context of the calling action</param>
    /// <param name="parameters">The parameters to the action</param>
    /// <returns>The context representing the execution of the action</returns>
    public WightActionContext ExecuteAction(string type, WightActionContext callingContext, params object[] parameters) {
        return ExecuteAction(type, callingContext, null, parameters);
    }

    /// <summary>
    /// Gets a channel instance if it's open.
    /// </summary>
    public WightChannel GetChannel(WightChannelType channelType) {
        // Only single-bit channel types match one channel; combined flags return null.
        if (!Mathf.IsPowerOfTwo((int)channelType)) {
            return null;
        }

        WightChannel channel;
        if (!channels.TryGetValue(channelType, out channel)) {
            return null;
        }

        return channel;
    }
    /// <summary>
    /// Gets all open channels that are set in `channelTypes`.
    /// </summary>
    public IEnumerable<WightChannel> GetChannels(WightChannelType channelTypes) {
        foreach (var channelType in WightChannel.AllChannelTypes) {
            // Keeps a channel type only when its whole bit is present in the requested mask.
            if ((channelTypes & channelType) != channelType) {
                continue;
            }

            var channel = GetChannel(channelType);
            if (channel != null) {
                yield return channel;
            }
        }
    }
    /// <summary>
    /// Gets all open channels.
    /// </summary>
    public IEnumerable<WightChannel> GetAllChannels() {
        foreach (var channelType in SystemExtensions.GetValues<WightChannelType>(WightChannelType.None)) {
            var channel = GetChannel(channelType);
            if (channel != null) {
                yield return channel;
            }
        }
    }

    /// <summary>
    /// The internal method to execute an action.
    /// </summary>
    /// <param name="type">The type of the action to execute</param>
    /// <param name="callingContext">The context of the calling action</param>
    /// <param name="callingComponent">The calling component</param>
    /// <param name="parameters">The parameters to the action</param>
    /// <returns>The context representing the execution of the action</returns>
    WightActionContext ExecuteAction(string type, WightActionContext callingContext, IWightComponent callingComponent, params object[] parameters) {

        // An inactive core ignores every action, and a null return tells the caller nothing ran.
        if (string.IsNullOrEmpty(type) || Core == null || !Core.gameObject.activeInHierarchy) {
            return null;
        }

        // Calls made inside an action take that action as their caller, so priority ordering can
        // tell action-triggered calls apart.
        if (callingContext != null) {
            if (callingContext.Action != null) {
                callingComponent = callingContext.Action;
            }
            else if (callingContext.CallingComponent != null) {
                callingComponent = callingContext.CallingComponent;
            }
        }

        // A space-separated name such as "walk jump" becomes a chain run in sequence under one
        // meta context; empty entries from double spaces are dropped.
        var actions = type.Split(whitespaceSplit, System.StringSplitOptions.RemoveEmptyEntries);
        if (actions.Length > 1) {
            
            var metaContext = new MetaWightActionContext(parameters, callingComponent);
            Core.StartCoroutine(MultipartActionCoroutine(actions, metaContext));
            if (callingContext != null) {
                callingContext.ActionHasCalled(metaContext);
            }

            return metaContext;
        }

        var action = this.FindAction(type);
        if (action == null) {
            return null;
        }

        var context = action.CreateContext(type, callingComponent, parameters);
        if (context == null) {
            return null;
        }

        if (!action.CanExecute(context)) {
            return null;
        }

        // Actions without channels bypass the queue and the priority rules and run immediately.
        if (context.Channels == WightChannelType.None) {
            action.Execute(context);
            if (callingContext != null) {
                callingContext.ActionHasCalled(context);
            }
            return context;
        }

        // Queued actions are returned right away but only start after the next physics step, or
        // not at all if a higher-priority action takes their channels.
        var queuedAction = new QueuedAction();
        queuedAction.action = action;
        queuedAction.context = context;
        queuedAction.callingContext = callingContext;

        queue.Add(queuedAction);
        
        return context;
    }

    /// <summary>
    /// Execute an action and wait while it's running.
    /// This method returns a coroutine that must be yielded.
    /// </summary>
    /// <param name="type">The type of the action to execute</param>
    /// <param name="parameters">The parameters to the action</param>
    /// <returns>The coroutine to yield</returns>
    public IEnumerator ExecuteActionAndWait(string type, params object[] parameters) {
        var context = ExecuteAction(type, parameters);
        if (context != null) {
            while (!context.HasFinished) {
                yield return new WaitForFixedUpdate();
            }
        }
    }

    /// <summary>
    /// A coroutine that executes multiple actions in sequence.
    /// </summary>
    protected IEnumerator MultipartActionCoroutine(string[] actions, MetaWightActionContext metaContext) {
        foreach (var action in actions) {

            // Each part receives the meta context as its caller, so it is reported to the chain
            // and inherits the chain's caller.
            var context = ExecuteAction(action, (WightActionContext)metaContext, metaContext.Parameters);
            metaContext.LoadNextContext(context);
            
            // A part that fails to start (a decision that did not pass) yields a null context,
            // which LoadNextContext takes as an abort of the chain.
            if (context != null) {
                while (!context.HasFinished) {
                    yield return new WaitForFixedUpdate();
                }
            }

            // The chain stops early if it was aborted or its module was unloaded while waiting.
            if (metaContext.State == WightActionState.Aborted || (metaContext.Module != null && !metaContext.Module.IsLoaded)) {
                yield break;
            }
        }

        metaContext.Complete();
    }

    /// <summary>
    /// Check if the listed channels are open.
    /// </summary>
    /// <param name="context">The context of the action</param>
    protected bool CheckChannels(IWightAction action, WightActionContext context) {

        foreach (var channelType in WightChannel.AllChannelTypes) {
            // Channels this action does not use are skipped.
            if ((context.Channels & channelType) != channelType) {
                continue;
            }

            // Channels that were never created count as open.
            if (channels.ContainsKey(channelType) && !channels[channelType].CanExecuteAction(action, context)) {
                WightActionContext currentContext = ((IWightChannelInternal)channels[channelType]).CurrentContext; 
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Open all channels necessary for the action.
    /// </summary>
    /// <param name="action">The action to execute</param>
    /// <param name="context">The context of the action</param>
    protected bool OpenChannels(IWightAction action, WightActionContext context) {
        bool success = true;

        foreach (var channelType in WightChannel.AllChannelTypes) {
            if ((context.Channels & channelType) != channelType) {
                continue;
            }

            if (channels.ContainsKey(channelType)) {
                WightActionContext currentContext = ((IWightChannelInternal)channels[channelType]).CurrentContext;
                // Every used channel is asked to finish its current action, even after one has
                // already failed; the result is true only if all of them closed.
                var closed = channels[channelType].FinishAction();
                success = success && closed;
            }
        }

        return success;
    }

    #endregion
    #region Queue
    
    /// <summary>
    /// Sortings for the queue.
    /// </summary>
    protected struct QueuedAction {
        public IWightAction action;
        public WightActionContext context;
        public WightActionContext callingContext;

        public bool Equals(QueuedAction other) {
            // Equality compares only action and context; the calling context is ignored.
            return action == other.action && context == other.context;
        }
    }

    /// <summary>
    /// Remove an action from the queue.
    /// </summary>
    /// <param name="queuedAction">The queued action</param>
    protected void Dequeue(QueuedAction queuedAction) {
        ((IWightActionContextInternal)queuedAction.context).ExecutionStopped(false);
        for (int i = 0; i < queue.Count; i++) {
            if (queue[i].Equals(queuedAction)) {
                queue.RemoveAt(i);
                return;
            }
        }
    }

    protected int OrderPriority(QueuedAction item) {
        // Doubling leaves odd slots in between, so action-called items sort above others of the
        // same priority without overtaking the next priority level: priority 3 gives 6, or 7 when
        // called by an action.
        var priority = item.context.Priority * 2;
        // Switch actions are executed before object actions
        if (item.context.CallingComponent is WightAction) {
            priority++;
        }
        return priority;
    }

    /// <summary>
    /// Go through the queue and execute actions if their channels are open.
    /// </summary>
    /// <remarks>
    /// Queued actions are connected to a context that holds the arguments,
    /// state, etc. When an action that can be executed is found, the context
    /// and a run-time context (the internal WightChannel class) are associated
    /// and the action is executed.
    /// </remarks>
    protected void ExecuteQueuedActions() {

        // The loop runs over a copy because Dequeue changes the queue during iteration.
        loopList.AddRange(queue);

        // Sorted highest first, so higher-priority items claim their channels first.
        loopList.Sort((one, two) => OrderPriority(two).CompareTo(OrderPriority(one)));

        var ignoreChannels = WightChannelType.None;

        foreach (var queued in loopList) {

            // A channel already taken this step by a higher-priority action drops any lower item
            // that shares it, rather than keeping it for later.
            if ((queued.context.Channels & ignoreChannels) > 0) {
                Dequeue(queued);
                continue;
            }

            if (!queued.action.CanExecute(queued.context)) {
                Dequeue(queued);
                continue;
            }

            if (!CheckChannels(queued.action, queued.context)) {
                Dequeue(queued);
                continue;
            }

            // Aborting actions are removed later
            if (!OpenChannels(queued.action, queued.context)) {
                // Stays queued for another try on the next step when a running action could not be
                // closed yet.
                continue;
            }

            // Taken off the queue without Dequeue, which would end the context it is about to run.
            queue.Remove(queued);
            
            ExecuteAction(queued.action, queued.context);

            // Marks this action's channels as taken for the rest of this step.
            ignoreChannels |= queued.context.Channels;
            if (queued.callingContext != null) {
                queued.callingContext.ActionHasCalled(queued.context);
            }
        }
        
        loopList.Clear();
    }

    #endregion
    #region Execution

    /// <summary>
    /// Do the actual execution of an action.
    /// </summary>
    /// <param name="action">The action to execute</param>
    /// <param name="context">The context of the action</param>
    protected void ExecuteAction(IWightAction action, WightActionContext context) {

        var args = new ExecuteActionEventArgs(action, context);
        // Listeners get the event before any channel loads the action or the action runs.
        OnExecuteAction.Fire(this, args);
        GlobalEvents.Bus.Fire("EXECUTE_ACTION", Core, args);

        foreach (var channelType in WightChannel.AllChannelTypes) {
            if ((context.Channels & channelType) != channelType) {
                continue;
            }

            if (!channels.ContainsKey(channelType)) {
                channels[channelType] = new WightChannel();
            }
            channels[channelType].LoadAction(action, context);
        }

        action.Execute(context);
    }

    /// <summary>
    /// Finish an action.
    /// </summary>
    /// <param name="type">The type of the action to finish</param>
    public bool FinishAction(string type) {
        if (string.IsNullOrEmpty(type)) {
            return false;
        }

        var action = this.FindAction(type);
        if (action == null) {
            return false;
        }

        return FinishAction(action);
    }

    /// <summary>
    /// Finish an action.
    /// </summary>
    /// <param name="action">The action to finish</param>
    public bool FinishAction(IWightAction action) {
        bool finished = false;
        foreach (var pair in channels) {
            // Every channel is tried, and the result is true if any of them held the action.
            finished |= pair.Value.FinishAction(action);
        }
        // Iterates over a copy because Dequeue removes from the queue.
        foreach (var queued in queue.ToArray()) {
            if (queued.action == action) {
                Dequeue(queued);
            }
        }

        return finished;
    }

    /// <summary>
    /// Finish all running actions.
    /// </summary>
    public void FinishAllActions() {
        foreach (var channel in channels.Values) {
            channel.FinishAction();
        }
        foreach (var queued in queue) {
            ((IWightActionContextInternal)queued.context).ExecutionStopped(false);
        }
        queue.Clear();
    }
    
    /// <summary>
    /// Check if a channel is open.
    /// </summary>
    /// <param name="type">The channel type</param>
    public bool IsChannelOpen(WightChannelType type) {
        // A channel that was never created counts as open.
        return !channels.ContainsKey(type) || channels[type].IsOpen;
    }
    #endregion
}
