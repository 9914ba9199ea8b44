using UnityEngine;
using System;

/// <summary>
/// A system that simplifies and synchronizes event processing for WightObjects.
/// </summary>
public class EventHelper : WightHelper
{
	/// <summary>
	/// One bus per helper instance; publishers and consumers on the same character share it through
	/// this helper.
	/// </summary>
	protected EventBus _bus = new EventBus();


	//-----
	// Implementation
	//-----

	/// <summary>
	/// Get an event bus for communication.
	/// Note: Prefer one of the more convenient overloads if you don't need the full API.
	/// </summary>
	public EventBus Bus
	{
		get {
			return _bus;
		}
	}

	/// <summary>
	/// Consume an event with the specified argument type.
	/// </summary>
	public void Consume (string name, EventHandler handler, Type argsType, bool register)
	{
		// register chooses whether the handler is added to or removed from the bus.
		_bus.Consume(name, handler, argsType, register);
	}
	
	/// <summary>
	/// Consume an event with type-hinted arguments for the specified delegate.
	/// </summary>
	public void Consume<TEventArgs> (string name, EventHandler<TEventArgs> handler, bool register = true) where TEventArgs: EventArgs
	{
		_bus.Consume(name, handler, register);
	}
	
	/// <summary>
	/// Create a new event publication handler. Usually used as follows:
	/// public EventPublication<MyEventArgs> MyEvent;
	/// public void Start()
	/// {
	///    MyEvent = events.Publish<MyEventArgs>("myEvent", MyEvent);
	/// }
	/// </summary>
	public EventPublication<TEventArgs> Publish<TEventArgs> (string name, EventPublication<TEventArgs> handlerType) where TEventArgs: EventArgs
	{
		// The passed publication is handed back through the bus, so callers assign the result to
		// the same field, as shown above.
		return _bus.Publish<TEventArgs>(name, handlerType);
	}
	
	/// <summary>
	/// Fire an event on the internal event bus.
	/// </summary>
	public void Fire (string name, object sender, EventArgs args)
	{
		_bus.Fire(name, sender, args);
	}
}
