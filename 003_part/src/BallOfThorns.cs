/*
 * Runs a thorn ball through armed, unarmed, ready and taken states. Any hurt other than Kaktus or
 * ChargabelGround unarms it, and Update then counts the timer up, showing a ready pose at 2.5
 * seconds and re-arming at 3. While armed, it sticks to what it touches through a FixedJoint and
 * hurts and shoves whatever stays in contact. Pickup switches it to taken and drop re-arms it, and
 * each state sets the thorns' scale and, where present, the StrangeObject Id.
 */
using System;
using System.Collections;
using UnityEngine;

public class BallOfThorns : MonoBehaviour, IHurt {
	public string armedIdentity = "spiky";
	public string unarmedIdentity = "pinesmall";
	public GameObject thorns;
	private float timer = 0;
	private float thornScaleArmed = 0.6f;
	private float thornScaleUnarmed = 0.4f;
	private float thornScaleReady = 0.5f;
	private bool spikedThePlayer = false;
	private float unarmedTime = 3;
	private float readyTime = 0.5f;
	/// <summary>
	/// Left unset, this starts as armed, the enum's first member.
	/// </summary>
	private ThornState thornState;
	
	public void Start() {
		// The armed scale is taken from the thorns' x scale in the scene and later applied to all
		// three axes.
		thornScaleArmed = thorns.transform.localScale.x;
		if(!thorns.activeInHierarchy) {
			// Destroy(this) removes only this component, so the ball stays in place but never
			// changes state.
			Destroy(this);
		}
	}
	
	public void Update() {
		if (thornState == ThornState.unarmed || thornState == ThornState.ready) {
			timer += 1 * Time.deltaTime;
			if (timer >= unarmedTime) {
				GetArmed();;
			} else if (timer >= (unarmedTime - readyTime)) {
				GetReady();
			}
		}
	}
	
	public void OnCollisionEnter (Collision collision) {
		if (thornState == ThornState.armed) {
			if (collision.relativeVelocity.magnitude > 0) {
				// A FixedJoint with no connected body holds the ball to a fixed point in the
				// world, so hitting something without a Rigidbody pins it there.
				if (collision.gameObject.rigidbody == null && (FixedJoint)gameObject.GetComponent(typeof (FixedJoint)) == null) {
					gameObject.AddComponent(typeof (FixedJoint));
				}
				if ((collision.rigidbody && collision.transform.hingeJoint) || (BallOfThorns)collision.gameObject.GetComponent(typeof (BallOfThorns))) {
					if ((FixedJoint)gameObject.GetComponent(typeof (FixedJoint))==null) {
						// Hinged rigidbodies and other thorn balls are joined to this one, but
						// only when no joint exists yet.
						gameObject.AddComponent(typeof(FixedJoint));
       					((FixedJoint)GetComponent(typeof(FixedJoint))).connectedBody = collision.rigidbody;
					}				
				}
			}
		}
	}
	
	/// <summary>
	/// Runs as a coroutine so the wait below can re-allow the shove one second later.
	/// </summary>
	public IEnumerator OnCollisionStay(Collision collision) {
		if (thornState == ThornState.armed) {
			Hurt.Apply(this, collision.gameObject, HurtType.Kaktus);
			if (collision.rigidbody && Relations.Is(collision.gameObject, "player") && spikedThePlayer == false) {
				spikedThePlayer = true;
				Vector3 velocity = collision.rigidbody.velocity;
				// The player is pushed away from the ball at 18 plus the ball's own x speed; with
				// a relative x of 4 and a ball x of 2, the new x is -18 + 2 = -16.
				velocity.x = -Mathf.Sign(collision.relativeVelocity.x) * 18 + rigidbody.velocity.x;
				collision.rigidbody.velocity = velocity;
				yield return new WaitForSeconds(1f);
				spikedThePlayer = false;
			}
		}
	}
	
	public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type) {
		switch(type) {
		case HurtType.Kaktus:
			break;
		case HurtType.ChargabelGround:
			break;
		default:
			if (thornState != ThornState.taken) {
				GetUnarmed();
				return HurtResponse.Walked;
			}
			break;
		}
		return HurtResponse.Ignored;
	}
	
	public void GetArmed()
	{
		if (thornState != ThornState.armed) {
			thornState = ThornState.armed;
			if ((StrangeObject)GetComponent(typeof(StrangeObject))) {
				((StrangeObject)GetComponent(typeof(StrangeObject))).Id = armedIdentity;
			}
			thorns.transform.localScale = new Vector3(thornScaleArmed, thornScaleArmed, thornScaleArmed);
			timer = unarmedTime;
		}
		
	}
	
	public void GetUnarmed()
	{
		if(thornState != ThornState.unarmed) {
			thornState = ThornState.unarmed;
			if ((StrangeObject)GetComponent(typeof(StrangeObject))) {
				((StrangeObject)GetComponent(typeof(StrangeObject))).Id = unarmedIdentity;
			}
			thorns.transform.localScale = new Vector3(thornScaleUnarmed, thornScaleUnarmed, thornScaleUnarmed);
			if ((FixedJoint)gameObject.GetComponent(typeof (FixedJoint))) {
				Destroy((FixedJoint)gameObject.GetComponent(typeof (FixedJoint)));
			}
			if (rigidbody) {
				// The upward force makes the ball hop as it lets go.
				rigidbody.AddForce(Vector3.up * 2500);
			}
			timer = 0;
		}
	}
	
	public void GetReady() {;
		if (thornState != ThornState.ready) {
			thornState = ThornState.ready;
			thorns.transform.localScale = new Vector3(thornScaleReady, thornScaleReady, thornScaleReady);
			if(rigidbody) {
				rigidbody.AddForce(Vector3.up * 2500);
				rigidbody.AddTorque(0, 0, UnityEngine.Random.Range(-500, 500));
			}
		}	
	}
	
	public void GetTaken() {
		// Update does not advance the timer in this state, so the ball stays taken until another
		// call changes its state.
		thornState = ThornState.taken;
		thorns.transform.localScale = new Vector3(thornScaleUnarmed, thornScaleUnarmed, thornScaleUnarmed);
		if ((FixedJoint)gameObject.GetComponent(typeof (FixedJoint))) {
			Destroy((FixedJoint)gameObject.GetComponent(typeof (FixedJoint)));
		}
		timer = 0;
	}
		
	public void OnPickup() {
		GetTaken();
	}
	
	public void OnDrop() {
		GetArmed();
		timer = unarmedTime - 0.5f;
	}
	
	enum ThornState {
		armed,
		unarmed,
		ready,
		taken,
	}
}
