using System;

public class EventPublication<TEventArgs> : IEventPublication
    where TEventArgs : EventArgs
{
    // All handler that expect `EventArgs`
    public FEventHandler BareEvent = new FEventHandler();

    // All handlers that expect TEventArgs or subclasses thereof
    public FEventHandler<TEventArgs> Event = new FEventHandler<TEventArgs>();

    // Add a new subscriber. If the EventHandler is untyped,
    // it will be called with every event, otherwise with
    // events of TEventArgs.
    public void Subscribe(EventHandler handler)
    {
        // The cast through object succeeds only when the delegate is already of the typed handler
        // type.
        EventHandler<TEventArgs> th = (object)handler as EventHandler<TEventArgs>;
        // A null handler goes down the typed path, where removing or adding null changes nothing.
        if (handler != null && th == null)
        {
            BareEvent += handler;
        }
        else
        {
            Subscribe(th);
        }
    }

    // Like the subscribe, but the caller is guaranteed that
    // this handler will receive events of the given subtype.
    public void Subscribe(EventHandler<TEventArgs> handler)
    {
        Event += handler;
    }

    // Remove subscriptions. The first one is functionally equvalent to
    // calling the second directly.
    public void Unsubscribe(EventHandler handler)
    {
        EventHandler<TEventArgs> th = (object)handler as EventHandler<TEventArgs>;
        if (handler != null && th == null)
        {
            BareEvent -= handler;
        }
        else
        {
            Unsubscribe(th);
        }
    }

    public void Unsubscribe(EventHandler<TEventArgs> handler)
    {
        Event -= handler;
    }

    // Untyped Fire.
    public void Fire(object sender, EventArgs args)
    {
        // A null args stays null and is passed on; only a non-null payload of the wrong type
        // throws.
        TEventArgs targs = args as TEventArgs;
        if (args != null && targs == null)
        {
            throw new Exception("Fire: Invalid arguments type.");
        }
        this.Fire(sender, targs);
    }

    // Typed fire.
    public void Fire(object sender, TEventArgs args = null)
    {
        // Straightforward implementation: If there are any listeners for this
        // event type, let them know:
        if (Event.HasListeners)
        {
            Event.Fire(sender, args);
        }

        // Same for bare listeners
        if (BareEvent.HasListeners)
        {
            BareEvent.Fire(sender, (EventArgs)args);
        }
    }
}
