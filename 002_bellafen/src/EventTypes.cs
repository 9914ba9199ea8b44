/*
 * Holds the payload classes passed through the event bus, plus serializable distance and discovery
 * settings. Each EventArgs subclass takes its data in the constructor and exposes it through
 * properties with protected setters. GlobalEvents pairs several of these payloads with event
 * names.
 */
using System;
using UnityEngine;

[Serializable]
public class MinMaxDistance
{
    public float minimum;
    /// <summary>
    /// With minimum at its default of 0 and maximum at infinity, the range places no limit.
    /// </summary>
    public float maximum = Mathf.Infinity;
    
    public bool IsLimiting() {
        // True as soon as either bound is narrower than the default range, for example a minimum
        // of 0.5 or a maximum of 10.
        return minimum > 0 || maximum < Mathf.Infinity;
    }
    
    /// <summary>
    /// Takes a squared distance so callers can skip the square root, and squares both bounds to
    /// match. With minimum 2 and maximum 5, values 4 through 25 pass, and both ends are included.
    /// </summary>
    public bool WithinBounds(float sqrDistance) {
        return sqrDistance >= (minimum * minimum) && sqrDistance <= (maximum * maximum);
    }
}

[Serializable]
public class DiscoveryConfig
{
    public bool useForLookAt;
    public bool useForWalkTo;

    public float priority;
    public float minimumTime;
    public float removeAfter = Mathf.Infinity;

    public MinMaxDistance selfDistance = new MinMaxDistance();
    public MinMaxDistance playerDistance = new MinMaxDistance();
}

public class TargetSignalEventArgs : EventArgs
{
	/// <summary>
	/// Because recipients is a params array, a call that passes no recipients gets an empty array
	/// rather than null.
	/// </summary>
	public TargetSignalEventArgs(bool discover, GameObject target, DiscoveryConfig config = null, string recipientIdentity = null, params GameObject[] recipients)
	{
		Discover = discover;
		Target = target;
	    Config = config;
	    RecipientIdentity = recipientIdentity;
		Recipients = recipients;
	}

	public bool Discover
	{
		get;
		protected set;
	}

	public GameObject Target
	{
		get;
		protected set;
	}
	
	public DiscoveryConfig Config {
		get;
		protected set;
	}

	public string RecipientIdentity
	{
		get;
		protected set;
	}
	
	public GameObject[] Recipients
	{
		get;
		protected set;
	}
}

public class CameraTargetEventArgs : EventArgs
{
    public CameraTargetEventArgs(Transform target, bool register)
    {
        Target = target;
        Register = register;
    }
    
    public Transform Target
    {
        get;
        protected set;
    }
    
    public bool Register
    {
        get;
        protected set;
    }
}

public class CameraLookaheadEventArgs : EventArgs
{
    public CameraLookaheadEventArgs(Transform target, Vector2 lookahead)
    {
        Target = target;
        Lookahead = lookahead;
    }
    
    public Transform Target
    {
        get;
        protected set;
    }
    
    public Vector2 Lookahead
    {
        get;
        protected set;
    }
}

public class TargetUpdateEventArgs : EventArgs, ITargetEventArgs
{
    public TargetUpdateEventArgs(GameObject target)
    {
        Target = target;
    }

    public GameObject Target { get; protected set; }
}

public class LoadLevelEventArgs : EventArgs
{
    public LoadLevelEventArgs(int level, string name, LoadLevelTrigger trigger)
    {
        LevelNumber = level;
        LevelName = name;
        Trigger = trigger;
    }
    
    public int LevelNumber
    {
        get;
        protected set;
    }

    public string LevelName
    {
        get;
        protected set;
    }
    public LoadLevelTrigger Trigger {
        get;
        protected set;
    }
    
    /// <summary>
    /// The only property the constructor leaves unset, so it starts at 0 and any holder of the args
    /// can change it.
    /// </summary>
    public float MinTimeBeforeLoad
    {
        get;
        set;
    }
}

public class AchievedEventArgs : EventArgs
{
    public AchievedEventArgs(string id)
    {
        Identifier = id;
    }

    /// <summary>
    /// Unlike most of the payload properties, this one has a public setter.
    /// </summary>
    public string Identifier
    {
        get;
        set;
    }
}
