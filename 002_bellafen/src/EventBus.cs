using System;
using System.Collections.Generic;
using UnityEngine;

// Component event bus. Normally you won't need a `new EventBus()`
// and can instead use `GlobalEvents.Bus`
public class EventBus
{
    protected Dictionary<string, IEventPublication> publications = new Dictionary<string, IEventPublication>();

    public EventBus()
    {
    }

    // Very simple, autocreating function to get the publication.
    protected IEventPublication GetPublication(string name, Type argsType)
    {
        // The first lookup fixes the payload type for a name; later calls with another argsType
        // get the existing publication unchanged.
        if (publications.ContainsKey(name))
        {
            return publications[name];
        }

        // The payload type is known only at run time here, so the generic publication is built by
        // reflection.
        Type genericerType = typeof(EventPublication<>);
        Type genericType = genericerType.MakeGenericType(new Type[] { argsType });
        IEventPublication result = (IEventPublication)Activator.CreateInstance(genericType);
        publications[name] = result;
        return result;
    }

    // Typed version of GetPublication
    protected EventPublication<TEventArgs> GetPublication<TEventArgs>(string name) where TEventArgs : EventArgs
    {
        // Unlike the untyped lookup, a name already bound to another payload type throws instead
        // of being reused.
        if (publications.ContainsKey(name))
        {
            if (publications[name] is EventPublication<TEventArgs>)
            {
                return (publications[name]) as EventPublication<TEventArgs>;
            }
            throw new Exception("Publication type mismatch.");
        }
        EventPublication<TEventArgs> p = new EventPublication<TEventArgs>();
        publications[name] = p;
        return p;
    }

    // Subscribe or unsubscribe a un-typed handler to the given event publication
    public void Consume(string name, EventHandler handler, Type argsType, bool register)
    {
        if (register)
        {
            GetPublication(name, argsType).Subscribe(handler);
        }
        else
        {
            GetPublication(name, argsType).Unsubscribe(handler);
        }
    }

    // Subscribe or unsubscribe a typed handler to the given event publication
    public void Consume<TEventArgs>(string name, EventHandler<TEventArgs> handler, bool register = true)
        where TEventArgs : EventArgs
    {
        if (register)
        {
            this.GetPublication<TEventArgs>(name).Subscribe(handler);
        }
        else
        {
            this.GetPublication<TEventArgs>(name).Unsubscribe(handler);
        }
    }

    // Publish by requesting a publication
    public EventPublication<TEventArgs> Publish<TEventArgs>(string name, EventPublication<TEventArgs> handlerType)
        where TEventArgs : EventArgs
    {
        return this.GetPublication<TEventArgs>(name);
    }

    // Publish by firing an event
    public void Fire(string name, object sender, EventArgs args)
    {
        // Only fire publications that already exist.
        if (publications.ContainsKey(name))
        {
            publications[name].Fire(sender, args);
        }
    }
}
