/*
 * Base projectile driven by the StateMachine: Start records the birth time, draws a lifetime,
 * takes the object's first identity and calls Initialize, which builds the Active and Dead states.
 * Trigger and physics collisions both reduce to HandleCollision on the physics root, which defers
 * to HandleOwnCollision for same-identity objects and otherwise hurts, may die and spawns a
 * collision effect.
 */
using UnityEngine;
using System;
using System.Linq;

public class Projectile : StateMachine
{
	public GameObject onCollision;
	public GameObject onDeath;
	public HurtType inflictHurt;
	/// <summary>
	/// The default infinite range means CheckLifetime never expires the projectile.
	/// </summary>
	public Range lifeTime = new Range(float.PositiveInfinity, float.PositiveInfinity);

	protected State StateActive;
	protected State StateDead;

	protected string ownIdentity;
	protected float birthTime;
	protected float currentLifeTime;

	protected virtual void Initialize ()
	{
		StateActive = new State {
			Name = "Active",
			Update = CheckLifetime,
			TriggerEnter = HandleCollision,
			CollisionEnter = HandleCollision,
		};

		StateDead = new State {
			Name = "Dead",
			Enter = Die,
		};
	}

	protected void HandleCollision (Collision info)
	{
		HandleCollision(info.collider.PhysicsRoot());
	}

	protected void HandleCollision (Collider other)
	{
		HandleCollision(other.PhysicsRoot());
	}

	protected void HandleCollision (GameObject other)
	{
		// Runs first and returns, so objects of its own identity are never hurt and never trigger
		// the collision effect.
		if (other.Is(ownIdentity)) {
			HandleOwnCollision(other);
			return;
		}

		if (inflictHurt != HurtType.None) {
			Hurt.Apply(this, other, inflictHurt);
		}

		if (other.Is("Creature", "Critter")) {
			// Die queues destruction, and the effect below is still spawned in this same call.
			Die();
		}

		if (onCollision != null) {
			GameObject obj = onCollision.InstantiateAt(transform.position);
			obj.SendMessage("InstantiateVelocity", rigidbody.velocity, false);
		}
	}

	protected virtual void HandleOwnCollision (GameObject other)
	{
	}

	protected void CheckLifetime ()
	{
		if (birthTime + currentLifeTime < Time.time) {
			Transition(StateDead);
		}
	}

	private void Start ()
	{
		birthTime = Time.time;
		currentLifeTime = lifeTime.Random();

		// Null when the object has no identities.
		ownIdentity = Relations.RawIdentitiesOf(gameObject).FirstOrDefault();
		Initialize();
	}

	protected void Die ()
	{
		if (onDeath != null) {
			GameObject obj = onDeath.InstantiateAt(transform.position);
			obj.SendMessage("InstantiateVelocity", rigidbody.velocity, false);
		}

		Destroy(gameObject);
	}
}
