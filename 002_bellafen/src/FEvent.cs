using System;

/// <summary>
/// A multicast holder for Action&lt;T1, T2, T3&gt; delegates, like FEventHandler but with three
/// plain arguments and no sender.
/// </summary>
public class FEvent<T1, T2, T3>
{
    protected Action<T1, T2, T3> handlers;

    public bool HasListeners
    {
        get { return handlers != null; }
    }

    public static FEvent<T1, T2, T3> operator +(FEvent<T1, T2, T3> e, Action<T1, T2, T3> handler)
    {
        e.handlers += handler;
        return e;
    }

    public static FEvent<T1, T2, T3> operator -(FEvent<T1, T2, T3> e, Action<T1, T2, T3> handler)
    {
        e.handlers -= handler;
        return e;
    }

    public void Fire(T1 arg1, T2 arg2, T3 arg3)
    {
        if (handlers != null)
        {
            handlers(arg1, arg2, arg3);
        }
    }
}
