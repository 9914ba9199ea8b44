using UnityEngine;
using System.Linq;

[System.Serializable]
public class GnatNew : Critter
{
	public Vector2 plannedPositionOffset = new Vector2(9, 6);
	public float flyPower = 50;
	public float attackTime = 3;
	public float accelerateTime = 0.2f;
	public float attackPower = 1000;
	public float uncontrolledTime = 2;
	public int attackRadius = 35; // This sphere-area-radius shows, in which distance the mine starts to attach the target.
	public int followRadius = 55; // This sphere-area-radius shows, in which distance the mine starts to consider his target.
	
	public GameObject explosion; // This indicates the explosion caused by this mine in case it hits it's target (which will cause the target itself to explode as well).
	public GameObject explosion2;
	private int hitpoints = 1; // This indicates the hitpoints the mine can receive while idle before death occurs.
	
	public GameObject body; // In this section the actual critter will be placed and will later on interact with the impaling collider, which will give out the damage.
	public GameObject fur; // In this section the actual critter will be placed and will later on interact with the impaling collider, which will give out the damage.
	public GameObject fur2;
	public Vector3 restartForce;
	
	[System.Serializable]
	private enum GnatState { inactive, flying, enterAttack, attack, enterStuck, stuck, exitStuck, enterUncontrolled, uncontrolled, restart, taken };
	private GnatState gnatState;
	private float stuckTimer;
	private float uncontrolledTimer;
	private float rollingTimer;	
	
	private float attackTimer;	
	private float accelerateTimer;
	
	public void Start()
	{
		gnatState = GnatState.inactive;
		fur.audio.pitch += Random.value*0.1f;
		restartForce = new Vector3(0, 0, 0);
		foreach(AnimationState animation in body.animation)
		{
			animation.speed = 2 + Random.Range(-0.1f, 0.1f);
		}
	}
	
	public void FixedUpdate()
	{
		// Without a target or a rigidbody nothing runs, and the state stays as it was.
		if (!HasTarget) return;
		if (rigidbody == null) return;
		// Leaving followRadius interrupts every state, including stuck and taken, and sends the
		// mine to inactive.
		if ((Target.position - transform.position).magnitude > followRadius)
			gnatState = GnatState.inactive;
		switch(gnatState)
		{	
		case GnatState.taken:
			break;
		case GnatState.inactive:
			if((Target.position - transform.position).magnitude <= followRadius)
				gnatState = GnatState.restart;
			break;
		case GnatState.restart:
			rigidbody.useGravity = false;
			//Destroy Joint if it exists
			if(gameObject.GetComponent("FixedJoint")) Destroy(gameObject.GetComponent("FixedJoint"));
			fur.audio.pitch = 0.75f;
			foreach(AnimationState animation in body.animation)
			{
				animation.speed = 2 + Random.Range(-0.1f, 0.1f);
			}
			
			if(rigidbody) rigidbody.angularDrag = 1;
			// attackTimer is refilled so each return to flying waits a full attackTime before
			// diving.
			attackTimer = attackTime;
			gnatState = GnatState.flying;
			
			// restartForce is used once and then cleared, so only the exit from stuck gets the
			// upward push.
			rigidbody.AddForce(restartForce);
			restartForce = new Vector3(0, 0, 0);
			break;
			
		case GnatState.flying:
			transform.LookAt(Target.position + new Vector3(0, 1.5f + Random.value, 0));
			
			// After game over the attack countdown stops, so the mine only keeps circling.
			if(!IsGameOver)
			{
				// Outside attackRadius the countdown keeps resetting; the mine dives only after
				// attackTime seconds spent continuously within range.
				if((Target.position - transform.position).magnitude > attackRadius)
					attackTimer = attackTime;
				
				attackTimer -= Time.deltaTime;
				if(attackTimer < 0)
				gnatState = GnatState.enterAttack;
			}
			// The offset puts the mine beside the target on its far side; with offset (9, 6) and
			// the target to the right, it aims at (-9, 6) relative to the target.
			Vector3 plannedPlannedPositionOffset = new Vector3( plannedPositionOffset.x , plannedPositionOffset.y, 0 );
			if( 
				Target.position.x > transform.position.x 
			)
				plannedPlannedPositionOffset.x = -plannedPlannedPositionOffset.x;
			if( 
				Target.position.y-2 > transform.position.y 
			)
				plannedPlannedPositionOffset.y = -plannedPlannedPositionOffset.y / 2;
			
			Vector3 plannedPosition = Target.position + plannedPlannedPositionOffset;
			rigidbody.AddForce((plannedPosition-transform.position).normalized*flyPower);
			
			if(transform.position.y >= plannedPosition.y)
			rigidbody.AddForce(Vector3.up*-flyPower/3f); else
			rigidbody.AddForce(Vector3.up*flyPower);
			break;
			
		case GnatState.enterAttack:
		case GnatState.attack:
			if(gnatState == GnatState.enterAttack)
			{
				accelerateTimer = accelerateTime;
				// Clearing velocity and spin first makes every dive start along the new facing
				// direction.
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
				transform.LookAt(Target.position + new Vector3(0, 1.5f + Random.value, 0));
				gnatState = GnatState.attack;
			}
			rigidbody.AddRelativeForce(Vector3.forward*attackPower);
			audio.Play();

			accelerateTimer -= Time.deltaTime;
			if(accelerateTimer < 0)
			gnatState = GnatState.enterUncontrolled;


			// Returning here and in the stuck state has the same effect as break, since nothing
			// follows the switch.
			return;
			
		case GnatState.enterStuck:
		case GnatState.stuck:
			if(gnatState == GnatState.enterStuck)
			{
				fur2.audio.Play();
				// The joint without a connected body pins the mine in place until restart removes
				// it.
				gameObject.AddComponent("FixedJoint");
				fur.audio.pitch = 1.1f;
				foreach(AnimationState animation in body.animation)
				{
					animation.speed = 5;
				}
				
				gnatState = GnatState.stuck;
				stuckTimer = 3;
			}
			
			stuckTimer -= Time.deltaTime;
			if(stuckTimer < 0)
			{
				restartForce = new Vector3(0, 1000, 0);
				gnatState = GnatState.restart;
			}
		
			return;
			
		case GnatState.enterUncontrolled:
		case GnatState.uncontrolled:
			if(gnatState == GnatState.enterUncontrolled)
			{
				// The impulse starts the spin at once; the continuous torque below keeps it
				// spinning for uncontrolledTime.
				rigidbody.AddTorque(Vector3.forward*40000,ForceMode.Impulse);
				uncontrolledTimer = uncontrolledTime;
				gnatState = GnatState.uncontrolled;
			}
			
			rigidbody.AddTorque(Vector3.forward*40000);
			
			uncontrolledTimer -= Time.deltaTime;
			if(uncontrolledTimer < 0)
			gnatState = GnatState.restart;
			
			break;
		}
	}
	
	/// This function is responsible for handling the critter, if it runs into another object, especially the ground.
	public void OnCollisionEnter(Collision collision)
	{
		// The check is for the old Gnat class, so GnatNew mines still react to each other.
		if(collision.gameObject.GetComponent(typeof(Gnat))==null) 		// This gnat only counts. The old one will die without hurting anything.
		{ // Assuming the critter runs into another object than a guy of the same sort, this gets checked.
			
			// If it hits the player while loosing altitude (i.e. falling because of collision with the ground)...
			if(rigidbody.velocity.magnitude > 40){ 
				Hurt.Apply(this, collision.gameObject, HurtType.GenericBlunt);//...it's going to shock it.
				gnatState = GnatState.enterUncontrolled;
			}
			
			// If it hits the ground and is falling fast enough, it will remain attached to the ground for a while, waiting to be released and/or things to happen.
			// Let the state change happen via FixedUpdate(). This will allow for finer handling.
			if(!collision.rigidbody)
				if(collision.relativeVelocity.magnitude > 25)
				if(!new GnatState[] { GnatState.stuck }.Contains(gnatState))
				if(new GnatState[] { GnatState.attack, GnatState.uncontrolled, GnatState.enterUncontrolled }.Contains(gnatState))
				gnatState = GnatState.enterStuck;
		}
	}
	
	
	public new void Die () // This function determines, how the critter will die as soon as there are no hitpoints left.
	{
		Instantiate(explosion2, transform.position, transform.rotation);
		Destroy(gameObject);
	}
	
	public override void OnPickup()
	{
		if(gameObject.GetComponent("FixedJoint")) Destroy(gameObject.GetComponent("FixedJoint"));
		
		Debug.Log("GnatNew.OnPickup");
		gnatState = GnatState.taken;
		fur.audio.pitch = 1.1f;
		foreach(AnimationState animation in body.animation)
		{
			animation.speed = 3 + Random.Range(-0.1f,0.1f);
		}
	}
	
	public override void OnDrop()
	{	
		Debug.Log("GnatNew.OnDrop");
		gnatState = GnatState.enterUncontrolled;
	}
	
	protected override void OnGameOver()
	{
		gnatState = GnatState.restart;
	}
	
	public override HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
	{
		// Energy damage and above kill; lighter hits only restart the flight.
		if (Hurt.Category(type) >= HurtCategory.Energy)
		{
			Die();
			return HurtResponse.CloseFatal;
		}
		else
		{
			gnatState = GnatState.restart;
			return HurtResponse.None;
		}
	}
}
