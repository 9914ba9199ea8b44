/*
 * Checks the logger and the global event bus. The logger hands each message to every registered
 * consumer whose level admits it and also writes errors to Unity's console. The event bus ties an
 * event name to a single argument type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LogAndEventsTests : HostFixture
{
	/// <summary>
	/// Records each event it is handed. The test sets its level and enabled flag to choose what it
	/// should get.
	/// </summary>
	class Collector : ILogConsumer
	{
		public readonly List<LogEvent> events = new List<LogEvent> ();
		public bool ConsumerEnabled { get; set; }
		public Log.Level LogLevel { get; set; }
		public bool CollectStackTrace { get; set; }
		public void ConsumeEvent (LogEvent logEvent) { events.Add (logEvent); }
	}

	[Fact]
	public void ALoggedMessageReachesTheConsumersAtOrBelowItsLevel ()
	{
		var info = new Collector { ConsumerEnabled = true, LogLevel = Log.Level.Info };
		var errors = new Collector { ConsumerEnabled = true, LogLevel = Log.Level.Error };
		var unity = new List<string> ();
		Application.logMessageReceived += (message, trace, type) => unity.Add (message);
		Log.RegisterConsumer (info);
		Log.RegisterConsumer (errors);
		// The consumers are removed in finally, so they stop receiving messages once this test
		// ends.
		try {
			Log.Info ("hello {0} {1}", 1, 2);
			Log.Error (new GameObject ("Player"), "hit {0}", 3);
		} finally {
			Log.RemoveConsumer (info);
			Log.RemoveConsumer (errors);
		}
		Assert.Equal (2, info.events.Count);
		Assert.Equal ("hello 1 2", info.events[0].message);
		Assert.Equal (Log.Level.Info, info.events[0].level);
		Assert.Contains ("hit 3", info.events[1].message);
		Assert.Single (errors.events);
		Assert.Equal (Log.Level.Error, errors.events[0].level);
		// The info consumer gets both messages and the error consumer gets only the error. Only
		// the error reaches Unity's console, tagged with its level.
		Assert.Contains (unity, line => line.Contains ("[Error]") && line.Contains ("hit 3"));
		Assert.DoesNotContain (unity, line => line.Contains ("hello 1 2"));
	}

	[Fact]
	public void ATypedEventReachesItsConsumersAndAWrongTypeIsRefused ()
	{
		LoadLevelEventArgs received = null;
		GlobalEvents.Bus.Consume<LoadLevelEventArgs> ("WILL_LOAD_LEVEL", (sender, args) => received = args);
		GlobalEvents.Bus.Fire ("WILL_LOAD_LEVEL", this, new LoadLevelEventArgs (2, "Forest", LoadLevelTrigger.NextLevel));
		Assert.Equal ("Forest", received.LevelName);
		Assert.Equal (LoadLevelTrigger.StartNew, received.Trigger);
		// Once the name carries LoadLevelEventArgs, firing it with other arguments throws, and so
		// does consuming it as another type.
		Assert.ThrowsAny<Exception> (() => GlobalEvents.Bus.Fire ("WILL_LOAD_LEVEL", this, EventArgs.Empty));
		Assert.ThrowsAny<Exception> (() => GlobalEvents.Bus.Consume<HitpointsEventArgs> ("WILL_LOAD_LEVEL", (sender, args) => { }));
	}
}
