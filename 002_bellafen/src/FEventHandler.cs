using System;

/// <summary>
/// A multicast holder for EventHandler delegates, kept as a plain field: handlers are added and
/// removed with += and -=, and HasListeners lets the owner skip building a payload nobody hears.
/// The operators change this holder and return it.
/// </summary>
public class FEventHandler
{
    protected EventHandler handlers;

    public bool HasListeners
    {
        get { return handlers != null; }
    }

    public static FEventHandler operator +(FEventHandler e, EventHandler handler)
    {
        e.handlers += handler;
        return e;
    }

    public static FEventHandler operator -(FEventHandler e, EventHandler handler)
    {
        e.handlers -= handler;
        return e;
    }

    public void Fire(object sender, EventArgs args)
    {
        if (handlers != null)
        {
            handlers(sender, args);
        }
    }
}

/// <summary>
/// The typed FEventHandler, holding EventHandler&lt;TEventArgs&gt; delegates.
/// </summary>
public class FEventHandler<TEventArgs> where TEventArgs : EventArgs
{
    protected EventHandler<TEventArgs> handlers;

    public bool HasListeners
    {
        get { return handlers != null; }
    }

    public static FEventHandler<TEventArgs> operator +(FEventHandler<TEventArgs> e, EventHandler<TEventArgs> handler)
    {
        e.handlers += handler;
        return e;
    }

    public static FEventHandler<TEventArgs> operator -(FEventHandler<TEventArgs> e, EventHandler<TEventArgs> handler)
    {
        e.handlers -= handler;
        return e;
    }

    public void Fire(object sender, TEventArgs args)
    {
        if (handlers != null)
        {
            handlers(sender, args);
        }
    }
}
