/*
 * Keeps a wight's walk-velocity factor and jump penalty as the product of all active, unexpired
 * penalties. Penalties come from the SpeedConfig read in Load: ground entries switch on grounding
 * and ground-change events, pickup entries switch on pickup and drop events, and callers can also
 * add or remove them directly. Each change to the active set ends in ApplyPenalties, which also
 * discards expired entries, and Update runs it once a penalty's validUntil time has passed. Walk
 * velocity and factor changes are announced through published events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Galaxy.UnityHelpers;

public class SpeedHelper : WightHelper
{
	/// <summary>
	/// One config entry: identity is matched against an object's relation identities, the two
	/// multipliers apply to jumping and walking, and validUntil is a Time.time value at which the
	/// entry expires.
	/// </summary>
	[Serializable]
	public class GroundJumpPenalty
	{
		public string identity;
		public float jumpPenalty = 1;
		public float walkPenalty = 1;
		public float validUntil = float.PositiveInfinity;
	}
	
	protected EventPublication<EventArgs> WalkVelocityChanged;
	protected EventPublication<EventArgs> WalkVelocityFactorChanged;

	protected SpeedConfig config;

	/// <summary>
	/// Penalties in effect, created on first use; null and empty both mean no penalty.
	/// </summary>
	protected HashSet<GroundJumpPenalty> activePenalties;
	
	private float _walkVelocity;
	private float _walkVelocityFactor = 1;
	private float _jumpPenalty = 1;
	/// <summary>
	/// Scratch list reused by ApplyPenalties to collect expired entries, because the set cannot
	/// change while it is being enumerated.
	/// </summary>
	private List<GroundJumpPenalty> toRemove;

	public override void Initialize()
	{
		base.Initialize();

        this.WantsUpdate = true;
		WalkVelocityChanged = events.Publish<EventArgs>("WALK_VELOCITY_CHANGED", WalkVelocityChanged);
		WalkVelocityFactorChanged = events.Publish<EventArgs>("WALK_VELOCITY_FACTOR_CHANGED", WalkVelocityFactorChanged);
		
		// Both grounding events run the same check, so landing and moving onto another surface
		// each reselect the ground penalty.
		events.Consume<GroundingSensorEventArgs>("GROUNDING_ENTER", CheckGroundPenalty, true);
		events.Consume<GroundingSensorEventArgs>("GROUND_CHANGE", CheckGroundPenalty, true);

		events.Consume<PickupEventArgs>("PICKED_UP", CheckPickupPenalty, true);
		events.Consume<PickupEventArgs>("DROPPED", CheckDropPenalty, true);
    }

	public override void Load()
	{
		base.Load();

		this.config = this.Core.GetConfig<SpeedConfig>();

		// Recomputes both factors once the config is loaded; with no active penalties both become
		// 1.
		ApplyPenalties();
	}

	public float WalkVelocity
	{
		get
		{
			return this._walkVelocity;
		}
		
		set
		{
			// Equal values return early, so the event fires only on a real change.
			if(this._walkVelocity == value)
				return;
			
			this._walkVelocity = value;
			
			if(WalkVelocityChanged != null)
				WalkVelocityChanged.Fire(this, EventArgs.Empty);
		}
	}
	
	public float WalkVelocityFactor
	{
		get
		{
			return this._walkVelocityFactor;
		}
		
		set
		{
			if(this._walkVelocityFactor == value)
				return;
			
			this._walkVelocityFactor = value;
			
			if(WalkVelocityFactorChanged != null)
				WalkVelocityFactorChanged.Fire(this, EventArgs.Empty);
		}
	}
	
	public float JumpPenalty
	{
		get
		{
			return this._jumpPenalty;
		}
		
		// Set only by ApplyPenalties here, and unlike the walk properties it fires no event.
		protected set
		{
			if(this._jumpPenalty == value)
				return;
			
			this._jumpPenalty = value;
		}
	}
	
	public GroundJumpPenalty FindGroundPenalty(GameObject ground)
	{
		if(this.config == null || this.config.jumpPenalties == null || this.config.jumpPenalties.Length == 0)
			return null;
			
		IEnumerable<string> relations = Relations.IdentitiesOf(ground);

		// Returns the first config entry, in array order, whose identity is among the object's
		// identities under Relations.Comparer, or null when none match.
		return this.config.jumpPenalties.FirstOrDefault(p => relations.Contains(p.identity, Relations.Comparer));
	}

	public GroundJumpPenalty FindPickupPelaty(GameObject pickup)
	{
		if(this.config == null || this.config.pickupPenalties == null || this.config.pickupPenalties.Length == 0)
			return null;
			
		IEnumerable<string> relations = Relations.IdentitiesOf(pickup);

		return this.config.pickupPenalties.FirstOrDefault(p => relations.Contains(p.identity, Relations.Comparer));
	}
	
	public void ActivatePenalty(GroundJumpPenalty penalty)
    {
        if(this.activePenalties == null)
            this.activePenalties = new HashSet<GroundJumpPenalty>();

        // HashSet.Add returns false for a penalty that is already active, so a duplicate
        // activation does not recompute.
        if(this.activePenalties.Add(penalty))
			ApplyPenalties();
    }
    
    public void DeactivatePenalty(GroundJumpPenalty penalty)
    {
        if(this.activePenalties == null)
            return;
        
		if(this.activePenalties.Remove(penalty))
			ApplyPenalties();
    }
    
    public bool HasPenalty(GroundJumpPenalty penalty)
    {
		// Recomputing first discards expired penalties, so an expired entry reports false.
		this.ApplyPenalties();
		
		return this.activePenalties != null && this.activePenalties.Contains(penalty);
    }
    
    public void UpdatePenalty(GroundJumpPenalty penalty)
    {
        // Adds the penalty when it is missing; otherwise it only recomputes, which picks up
        // changed multipliers on the same instance.
        if(!HasPenalty(penalty))
            ActivatePenalty(penalty);
        else
			ApplyPenalties();
    }
    
    protected void CheckGroundPenalty(object sender, GroundingSensorEventArgs args)
    {
		if(this.config == null || this.config.jumpPenalties == null || this.config.jumpPenalties.Length == 0)
            return;

        GameObject ground = args.Ground;
        IEnumerable<string> relations = Relations.IdentitiesOf(ground);

		bool penaltyChanged = false;
		bool effectFound = false;

		// Only the first matching entry in config order becomes active, and every other active
		// ground penalty, later matches included, is removed. With config [Ice, Mud] and ground
		// carrying both identities, Ice is activated and Mud is dropped. Pickup penalties are not
		// iterated here.
		foreach(GroundJumpPenalty penalty in this.config.jumpPenalties)
		{
            if (!effectFound && relations.Contains(penalty.identity, Relations.Comparer))
			{
				if(this.activePenalties == null)
					this.activePenalties = new HashSet<GroundJumpPenalty>();
                
                this.activePenalties.Add(penalty);
                // A match sets penaltyChanged even when the penalty was already active, so the
                // factors are recomputed anyway.
                penaltyChanged = effectFound = true;
			}
			
			else if(this.activePenalties != null && this.activePenalties.Contains(penalty))
            {
                this.activePenalties.Remove(penalty);
				penaltyChanged = true;
			}
		}
	
		if(penaltyChanged)
			ApplyPenalties();
    }
	
	protected void CheckPickupPenalty(object sender, PickupEventArgs args)
	{
		if(this.config == null || this.config.pickupPenalties == null || this.config.pickupPenalties.Length == 0)
            return;
		
		GroundJumpPenalty penalty = FindPickupPelaty(args.Pickup);
		
		if(penalty != null)
			ActivatePenalty(penalty);
	}
	
	protected void CheckDropPenalty(object sender, PickupEventArgs args)
	{
		// With no active penalty there is nothing to drop.
		if(this.config == null || this.config.pickupPenalties == null || this.config.pickupPenalties.Length == 0 || this.activePenalties == null || this.activePenalties.Count == 0)
            return;
		
		GroundJumpPenalty penalty = FindPickupPelaty(args.Pickup);
		
		if(penalty != null)
			DeactivatePenalty(penalty);
	}

    protected override void Update()
    {
        base.Update();

        if (activePenalties != null)
        {
            foreach(GroundJumpPenalty penalty in this.activePenalties)
            {
				// The first expired entry triggers one recompute, which removes every expired
				// entry and changes the set, so the loop must stop before the enumerator continues
				// over a modified set.
				if(penalty.validUntil <= Time.time)
				{
					ApplyPenalties();
					return;
				}
			}
        }
    }
    
    protected void ApplyPenalties()
    {
        // Penalties multiply: jump multipliers 0.5 and 0.8 give 0.4, and an empty set leaves both
        // values at 1.
        float jumpPenalty = 1;
        float walkPenalty = 1;

        if (activePenalties != null)
        {
            foreach(GroundJumpPenalty penalty in this.activePenalties)
            {
				// Uses the same Time.time comparison as Update, so an entry counts up to, but not
				// at, its validUntil time.
				if(Time.time < penalty.validUntil)
				{
					jumpPenalty *= penalty.jumpPenalty;
					walkPenalty *= penalty.walkPenalty;
				}
				else
				{
					this.toRemove = this.toRemove ?? new List<GroundJumpPenalty>();
					this.toRemove.Add(penalty);
				}
			}

			if(this.toRemove != null)
			{
				foreach(GroundJumpPenalty penalty in this.toRemove)
					this.activePenalties.Remove(penalty);
				
				// Cleared after use so the next call starts with an empty list.
				this.toRemove.Clear();
			}
        }

        this.JumpPenalty = jumpPenalty;
		// Setting through the property fires the factor event only when the product has changed.
		this.WalkVelocityFactor = walkPenalty;
    }
}
