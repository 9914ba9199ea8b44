using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Feature state changed event args.
/// </summary>
public class FeatureEventArgs : System.EventArgs
{
	public FeatureEventArgs (string feature, bool enabled, object argument)
	{
		Feature = feature;
		IsEnabled = enabled;
		Argument = argument;
	}
	
	public string Feature { get; protected set; }
	public bool IsEnabled { get; protected set; }
	public object Argument { get; protected set; }
}


/// <summary>
/// A system that allows Wight to control and restrict character actions.
/// </summary>
public class FeatureHelper : WightHelper
{
	protected EventPublication<FeatureEventArgs> StateChanged;
	
	/// <summary>
	/// Case-insensitive, so "Jump" and "jump" share one stack and one enabled flag.
	/// </summary>
	protected HashSet<string> enabled = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
	protected Dictionary<string, List<StateFrame>> featureStack = new Dictionary<string, List<StateFrame>>(System.StringComparer.OrdinalIgnoreCase);
	/// <summary>
	/// One entry per identifier on a feature's stack; the most recently pushed entry decides the
	/// feature's state.
	/// </summary>
	protected struct StateFrame
	{
		public string identifier;
		public bool enabled;
		public object argument;
		
		public StateFrame (string identifier, bool enabled, object argument)
		{
			this.identifier = identifier;
			this.enabled = enabled;
			this.argument = argument;
		}
	}


	//-----
	// Implementation
	//-----

	/// <summary>
	/// Push a state to a feature.
	/// </summary>
	/// <param name="identifier">The state's identifier.</param>
	/// <param name="feature">The feature this state applies to.</param>
	/// <param name="enabled">Whether the feature is enabled during this state.</param>
	/// <param name="argument">An argument describing additional information about the state.</param>
	public void PushState (string identifier, string feature, bool enabled, object argument = null)
	{
		// Captured before the stack changes so ApplyState fires only on a real transition.
		bool before = IsEnabled(feature);

		// Pop previous state of the same name
		if (!featureStack.ContainsKey(feature))
			featureStack[feature] = new List<StateFrame>();

		// Re-pushing an identifier moves it to the top instead of stacking a duplicate.
		PopStateInternal(identifier, feature);

		// Enqueue the feature state
		featureStack[feature].Add(new StateFrame(identifier, enabled, argument));

		// Apply it
		ApplyState(feature, before);
	}
	
	/// <summary>
	/// Remove a state from a feature.
	/// </summary>
	/// <param name="identifier">The state's identifier.</param>
	/// <param name="feature">The feature the state applies to.</param>
	public void PopState (string identifier, string feature)
	{
		bool before = IsEnabled(feature);

		PopStateInternal(identifier, feature);

		// Apply it
		ApplyState(feature, before);
	}
	
	/// <summary>
	/// Check whether a feature is enabled.
	/// </summary>
	/// <returns><c>true</c>, if the feature is enabled, <c>false</c> if disabled.</returns>
	/// <param name="feature">The feature to check</param>
	public bool IsEnabled (string feature)
	{
		// A feature with no stack counts as enabled; only pushed states can disable it.
		return !featureStack.ContainsKey(feature) || enabled.Contains(feature);
	}


	public override void Initialize ()
	{
		base.Initialize();

		StateChanged = events.Publish<FeatureEventArgs>("FEATURE_STATE_CHANGED", StateChanged);
	}

	protected void PopStateInternal (string identifier, string feature)
	{
		if (!featureStack.ContainsKey(feature))
			return;
		
		// Iterates a copy from the end so RemoveAt does not shift indices still to be visited.
		StateFrame[] frames = featureStack[feature].ToArray();
		for (int i=frames.Length-1; i>=0; i--)
		{
			if (frames[i].identifier == identifier)
				featureStack[feature].RemoveAt(i);
		}
	}

	protected void ApplyState (string feature, bool before)
	{
		bool state = before;
		object arg = null;
		// An empty stack is dropped entirely, restoring the default enabled state.
		if (!featureStack.ContainsKey(feature) || featureStack[feature].Count == 0)
		{
			featureStack.Remove(feature);
			enabled.Remove(feature);
			state = true;
		}
		else
		{
			StateFrame frame = featureStack[feature].Last();
			state = frame.enabled;
			arg = frame.argument;
			
			if (state)
				enabled.Add(feature);
			else
				enabled.Remove(feature);
		}
		
		// Fire state change event
		if (before != state)
			StateChanged.Fire(this, new FeatureEventArgs(feature, state, arg));
	}
}
