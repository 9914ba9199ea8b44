/*
 * Projectile that decides on a trigger contact whether to stick, bounce or do neither. The choice
 * depends on the other object's relation tags, its rigidbody and its distance from hitpoint.
 * OnTriggerEnter also hurts the other object, passes a share of the sting's velocity to free
 * rigidbodies and plays a sound. Sticking makes it kinematic and may parent it; StickAndUnstick
 * later frees it through Unstick. Bounce scrambles its velocity. Both paths remove the collider
 * and destroy the object five seconds after it starts falling away.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class Sting : MonoBehaviour, IHurt, IWasCreated
{
	/// <summary>
	/// Action codes chosen in OnTriggerEnter; ignore starts no coroutine.
	/// </summary>
	private const int ActionIgnore = 0;
	private const int ActionBounce = 1;
	private const int ActionStick = 2;

	public Transform hitpoint;
	private bool readyToStick;
	private GameObject shooter;

	public virtual void Start()
	{
		readyToStick = true;
	}
	
	public virtual void OnShoot(GameObject sender)
	{
		shooter = sender;
	}
	
	public virtual GameObject GetCreator()
	{
		return shooter;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (!readyToStick) return;
		if (!rigidbody) return;
		
		if (Relations.Is(other.gameObject, "Sting", "TrampolineCore")) return;
		
		Rigidbody attachedRigidbody = other.attachedRigidbody;
		Transform attachTarget = null;
		// AttachInstead is looked up on the rigidbody if there is one, else on the collider;
		// without it the target falls back to the rigidbody's transform, then the collider's.
		Component attachObject = attachedRigidbody ? attachedRigidbody as Component : other;
		
		AttachInstead attachedScript = attachObject.GetComponent(typeof(AttachInstead)) as AttachInstead;
		if (attachedScript) attachTarget = attachedScript.target;
		else if (attachedRigidbody) attachTarget = attachedRigidbody.transform;
		else attachTarget = other.transform;
		
		int action = ActionIgnore;
		string soundEvent = null;
		float damageFactor = -1;

		if (Relations.Is(other.gameObject, "Ground") && !other.isTrigger)
		{	// Terrain, geht meistens so rein
			attachTarget = null;
			// Random.value at or above 0.25 sticks, about three times in four; attachTarget is
			// cleared, so ground stings are never parented.
			action = (Random.value >= 0.25f) ? ActionStick : ActionBounce;
			
			if(Relations.Is(other.gameObject, "RockGround"))
			{
				action = ActionBounce;
				soundEvent = "BounceRock";
			}
			else if(Relations.Is(other.gameObject, "WoodGround"))
				soundEvent = (action == ActionBounce) ? "BounceWood" : "StickWood";
			else
				soundEvent = (action == ActionBounce) ? "Bounce" : "Stick";
		}
		
		else if (attachedRigidbody)	// Anhängebare Objekte, Boulder, Stone
		{
			// Stick radius from the other object's pivot to hitpoint: fixed for listed tags,
			// otherwise 80% of the collider's half-width in x, so a collider 5 wide gives 2.
			float bounceDistance;
			if (Relations.Is(other.gameObject, "Crate", "CrateHanging", "Cage", "Weight", "ChainBridge", "NPC"))
				bounceDistance = 2.5f;
			else if (Relations.Is(other.gameObject, "Pine", "Log"))
				bounceDistance = 1;
			else if (Relations.Is(other.gameObject, "Barrier"))
				bounceDistance = 10;
			else
				bounceDistance = other.bounds.extents.x * 0.8f;

			// Order matters: Stone and Boulder always bounce, and trigger colliders are ignored
			// before distance is checked.
			if(Relations.Is(other.gameObject, "Stone", "Boulder"))
				action = ActionBounce;
			else if (other.isTrigger)
				action = ActionIgnore;
			else if ((other.transform.position - hitpoint.position).magnitude < bounceDistance)
				action = ActionStick;
			else
				action = ActionBounce;

			// The first matching tag wins, so an object tagged both Crate and Big gets 0.25.
			if(Relations.Is(other.gameObject, "Crate")) damageFactor = 0.25f;
			else if(Relations.Is(other.gameObject, "CrateHanging")) damageFactor = 0.2f;
			else if(Relations.Is(other.gameObject, "Mushroom")) damageFactor = 0.25f;
			else if(Relations.Is(other.gameObject, "ChainBridge")) damageFactor = 1;
			else if(Relations.Is(other.gameObject, "Big", "Boulder", "NPC", "Weight")) damageFactor = 0.03f;
			else if(Relations.Is(other.gameObject, "Larva", "Inchworm")) damageFactor = 0.5f;
			else if(Relations.Is(other.gameObject, "Stone")) damageFactor = 0.17f;
			else damageFactor = 0.5f;

			if(Relations.Is(other.gameObject, "Creature", "Critter"))
			{
				action = ActionIgnore;
				soundEvent = "Stick";

				// Destroy takes effect after the frame, so hurt, velocity transfer and sound below
				// still run.
				if (Relations.Is(other.gameObject, "NPC")) Destroy(gameObject);
			}
			else if (Relations.Is(other.gameObject, "Stone", "Boulder")) soundEvent = "BounceRock";
			else if (Relations.Is(other.gameObject, "Log", "Nut", "Crate"))
				soundEvent = (action == ActionBounce) ? "BounceWood" : "StickWood";
			else if (action != ActionIgnore)
				soundEvent = (action == ActionBounce) ? "Bounce" : "Stick";
		}
		
		else if (Relations.Is(other.gameObject, "Trampoline"))
		{
			// A trampoline sticks the sting within 2 units of its pivot.
			if ((other.transform.position - hitpoint.position).magnitude < 2)
				action = ActionStick;
			else
				action = ActionBounce;

			soundEvent = (action == ActionBounce) ? "Bounce" : "Stick";
		}
	
		Hurt.Apply(this, other.gameObject, HurtType.PUNCH | HurtType.PROJECTILE);
		
		// The else belongs to the inner if: bodies under mass 4 take the scaled velocity outright,
		// heavier ones add it; a light Stone hit at 20 units/s moves at 3.4.
		if (damageFactor >= 0 && attachedRigidbody && !attachedRigidbody.isKinematic)
			if (attachedRigidbody.mass < 4) attachedRigidbody.velocity = rigidbody.velocity * damageFactor;
			else attachedRigidbody.velocity += rigidbody.velocity * damageFactor;

		if (action == ActionBounce) StartCoroutine(Bounce());
		else if (action == ActionStick) StartCoroutine(StickAndUnstick(attachTarget));

		if (!string.IsNullOrEmpty(soundEvent)) Sound.Play(this, soundEvent, 1.0f, 1.0f);
	}
	
	public virtual IEnumerator StickAndUnstick (Transform toParent)
	{
		// The same guard as in Stick, so a second start after sticking returns at once.
		if (rigidbody.isKinematic || !readyToStick) yield break;
	
		Stick(toParent);
		
		// Parented stings stay 10–20 s, ground stings 15–30 s.
		if (toParent) yield return new WaitForSeconds(Random.Range(10f, 20f));
		else yield return new WaitForSeconds(Random.Range(15f, 30f));

		StartCoroutine(Unstick());
	}
	
	public virtual void Stick (Transform toParent)
	{
		if (rigidbody.isKinematic || !readyToStick) return;

		rigidbody.isKinematic = true;
		readyToStick = false;
		// Removing the collider ends further trigger contacts.
		Destroy(collider);
		Destroy(GetComponent(typeof(RotateToMovement)));
		
		if (toParent) 
		{
			transform.parent = toParent;
			// Nudges the sting 0.2 units toward the parent's pivot.
			transform.position += (toParent.position - transform.position).normalized * 0.2f;
			Destroy(GetComponent(typeof(StrangeObject)));
			rigidbody.interpolation = RigidbodyInterpolation.None;
		}
	}
	
	public virtual IEnumerator Unstick ()
	{
		// Acts only on a stuck sting, which is kinematic with readyToStick cleared.
		if(!rigidbody.isKinematic || readyToStick) yield break;
		
		transform.parent = null;
		rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		rigidbody.isKinematic = false;
		rigidbody.AddTorque(0, 0, Random.Range(-5f, 5f), ForceMode.Impulse);

		yield return new WaitForSeconds(5);
		Destroy(gameObject);
	}
	
	public virtual IEnumerator Bounce ()
	{
		Vector3 velocity = rigidbody.velocity;
		// x is scaled by -0.3 to 0.5 and y by -0.5 to 0.2, so speed drops and may reverse.
		velocity.x = velocity.x * Random.Range(-0.3f, 0.5f);
		velocity.y = velocity.y * Random.Range(-0.5f, 0.2f);
		rigidbody.velocity = velocity;
		rigidbody.AddTorque(0, 0, Random.Range(-30f, 30f), ForceMode.Impulse);
		Destroy(collider);
		Destroy(GetComponent(typeof(RotateToMovement)));

		yield return new WaitForSeconds(5);
		Destroy(gameObject);
	}

	public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
	{
		// Any hurt knocks a free-flying sting away; a stuck one stays.
		if (rigidbody && !rigidbody.isKinematic)
		{
			StartCoroutine(Bounce());
			Sound.Play(this, "BounceWood", 1.0f, 1.0f);
		}
		
		// The achievement needs exactly EMIT_DAMAGE|PUNCH from an object related to Player.
		if (type == (HurtType.EMIT_DAMAGE | HurtType.PUNCH) && Relations.Is(sender.gameObject, "Player")) 
			GlobalEvents.Bus.Fire("ACHIEVED", this, new AchievedEventArgs("ACHIEVE_PARRY_STING"));

		return HurtResponse.NONE;
	}
}
