using UnityEngine;
using System;

/// <summary>
/// A system that makes characters take damage.
/// </summary>
public class HitpointsHelper : WightHelper
{
	/// <summary>
	/// Divisions are checked in array order and only the first crossed threshold runs its action.
	/// </summary>
	[Serializable]
	public class Division
	{
		public int hitpoints;
		public string action;
	}


	// Events
	protected EventPublication<HitpointsEventArgs> HitpointsDecreased;
	protected EventPublication<HitpointsEventArgs> HitpointsIncreased;
	protected EventPublication<HitpointsEventArgs> HitpointsDepleted;
	protected EventPublication<HitpointsEventArgs> HitpointsCritical;
	
	// Config
	private HitpointsConfig hitConfig;

	// Hitpoints
	private int _hitpoints = 0;
	private int _maxHitpoints = 0;


	protected bool _handlingOnHurt = false;


	//-----
	// Implementation
	//-----

	public override void Initialize ()
	{
		base.Initialize();

		// Register bus events
		HitpointsDecreased = events.Publish<HitpointsEventArgs>("HITPOINTS_DECREASED", HitpointsDecreased);
		HitpointsIncreased = events.Publish<HitpointsEventArgs>("HITPOINTS_INCREASED", HitpointsIncreased);
		HitpointsDepleted = events.Publish<HitpointsEventArgs>("HITPOINTS_DEPLETED", HitpointsDepleted);
		HitpointsCritical = events.Publish<HitpointsEventArgs>("HITPOINTS_CRITICAL", HitpointsCritical);
	}
	
	public override void Load ()
	{
		base.Load();
		
		// Attain hitpoints config
		hitConfig = Core.GetConfig<HitpointsConfig>();
	}

	/// <summary>
	/// The character's hitpoints.
	/// </summary>
	public int Hitpoints
	{
		get {
			return _hitpoints;
		}
		protected set {
			// Change may occur elsewhere
			int before = _hitpoints;
			int after = value;
			if (before == after)
				return;
			
			// Set hitpoints
			_hitpoints = after;
			
			// Fire event
			HitpointsEventArgs args = new HitpointsEventArgs(before, after, LastHurtSender, LastHurtType);
			// Sender and hurt type come from the last ChangeHitpoints call, so SetHitpoints
			// reports stale values.
			if (after < before)
			{
				HitpointsDecreased.Fire(this, args);
				GlobalEvents.Bus.Fire("HITPOINTS_DECREASED", Core, args);
			} else if (after > before) {
				HitpointsIncreased.Fire(this, args);
				GlobalEvents.Bus.Fire("HITPOINTS_INCREASED", Core, args);
			}
			
			// Run divisions
			if (Divisions != null && Divisions.Length > 0)
			{
				for (int i=0; i<Divisions.Length; i++)
				{
					int dhit = Divisions[i].hitpoints;
					// A threshold counts as crossed only when going from above it to at or below
					// it. Example: 50 to 30 crosses 40; 40 to 30 does not. Crossing one is critical.
					if (after <= dhit && before > dhit)
					{
						HitpointsCritical.Fire(this, args);
						Core.ExecuteAction(Divisions[i].action, this);
						break;
					}
				}
			}
			
			// Fires on every decrease that ends at or below zero, including changes made while
			// already depleted.
			if (after <= 0)
			{
				HitpointsDepleted.Fire(this, args);
				GlobalEvents.Bus.Fire("HITPOINTS_DEPLETED", Core, args);
			}
		}
	}

	/// <summary>
	/// Change by the character's hitpoints by a delta value.
	/// </summary>
	public void ChangeHitpoints (int delta, MonoBehaviour sender = null, HurtType hurtType = default(HurtType))
	{
		// Discard 0
		if (delta == 0)
			return;
		
		int cur_hitpoints = Hitpoints;
		// There is no lower bound, so hitpoints can go negative.
		int new_hitpoints = Hitpoints+delta;

		// Invincibility
		if (Invincible && new_hitpoints < cur_hitpoints)
			return;

		// Cap hitpoints at max_hitpoints
		if (new_hitpoints > MaxHitpoints)
			new_hitpoints = MaxHitpoints;

		LastHurtSender = sender;
		LastHurtType = hurtType;
		Hitpoints = new_hitpoints;
	}
	
	/// <summary>
	/// Set the character's hitpoints.
	/// </summary>
	public void SetHitpoints (int hitpoints)
	{
		// Cap hitpoints at max_hitpoints
		if (hitpoints > MaxHitpoints)
			hitpoints = MaxHitpoints;
		
		Hitpoints = hitpoints;
	}
	

	/// <summary>
	/// The character's maximum hitpoints.
	/// </summary>
	public int MaxHitpoints {
		get {
			return _maxHitpoints;
		}
		set {
			_maxHitpoints = value;

			// Change hitpoints if maximum is above hitpoints
			if (Hitpoints > _maxHitpoints)
				Hitpoints = _maxHitpoints;
		}
	}

	/// <summary>
	/// Whether the character is invincible.
	/// </summary>
	public bool Invincible { get; set; }

	/// <summary>
	/// Damage divisions.
	/// </summary>
	public Division[] Divisions { get; set; }


	/// <summary>
	/// Whether the character is currently handling OnHurt reactions.
	/// </summary>
	public bool HandlingOnHurt
	{
		get {
			return _handlingOnHurt;
		}
		set {
			if (_handlingOnHurt == value)
				return;

			_handlingOnHurt = value;
			// Each new hurt-handling pass starts from the default response before handlers add to
			// it.
			if (_handlingOnHurt)
				Response = HurtResponse.Default;
		}
	}

	/// <summary>
	/// The object that last hurt the character.
	/// </summary>
	public MonoBehaviour LastHurtSender { get; protected set; }

	/// <summary>
	/// The way the character was last hurt.
	/// </summary>
	public HurtType LastHurtType { get; protected set; }

	/// <summary>
	/// The response to getting hurt by the character.
	/// </summary>
	public HurtResponse Response { get; protected set; }

	/// <summary>
	/// Respond to the attack, as set in the HurtResponse.
	/// </summary>
	public void Respond (HurtResponse response)
	{
		if (!HandlingOnHurt)
			return;

		// Responses are flags combined with OR; none can be withdrawn during one pass.
		Response |= response;
	}
}
