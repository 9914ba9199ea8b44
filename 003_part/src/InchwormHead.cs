/*
 * Drives a worm enemy made of a head and three hinged segments. It stays inert until Activate
 * hands the segments to physics and enables the joint springs. After that, Update bends the first
 * two joints toward the target, turns the head, and starts the Strike or Fire coroutines, which
 * whip the first segment with velocity-change impulses. ReceiveHurt sorts incoming hurt types into
 * ignore, protect, instant death or hit-point loss, the last leading to KnockedOut or Die. The
 * flags isSleeping, isKnockedOut, shooting and readyForStrike are shared by Update and these
 * coroutines and decide what may start next.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class InchwormHead : Critter
{
	/// <summary>
	/// The fire countdown in Update only advances while the target is within this distance of the
	/// worm.
	/// </summary>
	public int shootradius = 20;
	/// <summary>
	/// Ordinary hits in ReceiveHurt decrement this; dropping below 1 triggers Die instead of
	/// KnockedOut.
	/// </summary>
	public int hitpoints = 3;

	public GameObject explosion;
	public GameObject worm;
	public GameObject wormpart1;
	public GameObject wormpart2;
	public GameObject wormpart3;
	public GameObject visualHead;

	/// <summary>
	/// Start makes this object's collider ignore the visual head and all three segments.
	/// </summary>
	public GameObject ignoreCollsionWith;

	public Rigidbody projectile;
	public float projectileSpeed = 45;
	/// <summary>
	/// Added to the perpendicular offset of each projectile, so a negative value lowers its arc.
	/// </summary>
	public float projectileSpeedY = -3;
	public float randomProjectileSpeed = 2;
	/// <summary>
	/// Fire clamps the aim vector to this range through ClampAngle before building the velocity.
	/// </summary>
	public Range shootAngle = new Range(-90, 90);
	/// <summary>
	/// Seconds shootimer must reach before Fire starts; Update doubles it once the game is over.
	/// </summary>
	public float reloadTime = 4;

	/// <summary>
	/// Within this distance a strike starts unconditionally; strikeApproachRange needs the target
	/// to be moving toward the worm.
	/// </summary>
	public float strikeRange;
	public float strikeApproachRange;

	private float mydistanceToTarget;

	private bool readyForStrike;
	/// <summary>
	/// Cleared by Activate and set again by Die, which makes both Update and Fire return at once.
	/// </summary>
	private bool isSleeping = true;
	private bool isKnockedOut;

	/// <summary>
	/// ResetTimer seeds this with a random 0–1 value, so the delay before a shot is reloadTime
	/// minus that seed.
	/// </summary>
	public float shootimer;
	/// <summary>
	/// True during Fire's windup; KnockedOut and Die clear it, so a pending Fire gives up at its
	/// next check.
	/// </summary>
	private bool shooting;

	private bool enableLookAt = true;
	/// <summary>
	/// Scales the head's turn rate; a knockout can set it to 0, and Update restores it at 0.5 per
	/// second.
	/// </summary>
	private float headSpeedFactor = 1;

	private HingeJoint[] joints;
	private int lookSign;

	public override void Start()
	{
		ResetTimer();

		if (ignoreCollsionWith) {
			Physics.IgnoreCollision(ignoreCollsionWith.collider, visualHead.collider);
			Physics.IgnoreCollision(ignoreCollsionWith.collider, wormpart1.collider);
			Physics.IgnoreCollision(ignoreCollsionWith.collider, wormpart2.collider);
			Physics.IgnoreCollision(ignoreCollsionWith.collider, wormpart3.collider);
		}

		var wormAngles = worm.transform.localEulerAngles;
		wormAngles.z = 180;
		worm.transform.localEulerAngles = wormAngles;
		// Angle to world left is at least 90° exactly when forward.x >= 0, giving lookSign +1;
		// otherwise it is -1.
		lookSign = Vector3.Angle(Vector3.left, transform.forward) >= 90 ? 1 : -1;

		// Indices 0–2 follow wormpart1–3; Update, Activate, Die and KnockedOut all rely on this
		// order.
		joints = new HingeJoint[3];
		joints[0] = wormpart1.GetComponent(typeof(HingeJoint)) as HingeJoint;
		joints[1] = wormpart2.GetComponent(typeof(HingeJoint)) as HingeJoint;
		joints[2] = wormpart3.GetComponent(typeof(HingeJoint)) as HingeJoint;
	}

	public override void Update()
	{
		if (!HasTarget || IsGameWon || isSleeping) {
			return;
		}

		// Mathf.Sign returns 1 for zero, so a target directly above counts as being on the
		// positive side.
		var direction = Mathf.Sign(Target.position.x - worm.transform.position.x);
		// A target opposite lookSign bends the joints to 40/-20, otherwise to the mirrored -40/20;
		// the check skips reassigning when the target is already set.
		if (direction != lookSign)
		{
			if (joints[0].spring.targetPosition != 40)
			{
				// JointSpring is a struct, so it must be copied, changed and assigned back for the
				// joint to see the change.
				var spring = joints[0].spring;
				spring.targetPosition = 40;
				joints[0].spring = spring;
				spring = joints[1].spring;
				spring.targetPosition = -20;
				joints[1].spring = spring;
			}
		}
		else
		{
			if (joints[0].spring.targetPosition != -40)
			{
				var spring = joints[0].spring;
				spring.targetPosition = -40;
				joints[0].spring = spring;
				spring = joints[1].spring;
				spring.targetPosition = 20;
				joints[1].spring = spring;
			}
		}

		if (headSpeedFactor < 1)
		{
			// From 0 this takes two seconds to climb back to full speed.
			headSpeedFactor = Mathf.Min(1, headSpeedFactor + Time.deltaTime / 2);
		}

		var vectorToTarget = Target.position - worm.transform.position;
		var distanceToTarget = vectorToTarget.magnitude;

		if (enableLookAt)
		{
			// Rotation uses the head's position, while the distances use the worm's position.
			var targetRotation = Quaternion.LookRotation(Target.position - transform.position);
			// Within 4 units or while shooting, the head snaps straight to the target with no turn
			// limit.
			if (!shooting && distanceToTarget > 4)
			{
				var angleBetween = Quaternion.Angle(targetRotation, transform.rotation);
				// Up to 700° per second; at 60 fps and factor 1 that is about 11.7°, so a 35° gap
				// slerps a third of the way.
				var maxAngle = 700 * headSpeedFactor * Time.deltaTime;
				if (angleBetween > maxAngle)
				{
					targetRotation = Quaternion.Slerp(transform.rotation, targetRotation, maxAngle / angleBetween);
				}
			}

			transform.rotation = targetRotation;
		}

		// While knocked out the head keeps tracking, but no attacks start and the fire timer stays
		// frozen.
		if (isKnockedOut) {
			return;
		}

		// Strike clears readyForStrike before its first wait, so only one strike runs at a time.
		if (readyForStrike && !shooting && !IsGameOver)
		{
			// unconditional strike
			if (distanceToTarget <= strikeRange)
			{
				StartCoroutine(Strike());
			}
			// "opportunistic" strike: target moves towards the worm
			else if (Target.rigidbody != null && distanceToTarget <= strikeApproachRange &&
				Mathf.Abs(Target.rigidbody.velocity.x) > 5 && Mathf.Sign(Target.rigidbody.velocity.x) != Mathf.Sign(vectorToTarget.x))
			{
				// A target with |velocity.x| above 5 whose sign differs from its offset's sign is
				// closing in on the worm.
				StartCoroutine(Strike());
			}
		}

		var reloadTime2 = IsGameOver ? reloadTime * 2 : reloadTime;
		// Fire resets the timer before its first yield, so each time the timer reaches the limit
		// only one Fire starts.
		if (shootimer <= reloadTime2 && distanceToTarget <= shootradius)
		{
			shootimer += (1) * Time.deltaTime;
			if (shootimer >= reloadTime2) {
				StartCoroutine(Fire());
			}
		}
	}

	/// <summary>
	/// Any collision is forwarded to Hurt.Apply tagged as a shoot and reality attack.
	/// </summary>
	public override void OnCollisionEnter(Collision collision) => Hurt.Apply(this, collision.gameObject, HurtType.ShootAttack | HurtType.RealityAttack);

	public override void ResetTimer() => shootimer = Random.Range(0f, 1f);

	public override IEnumerator Activate()
	{
		// Unity's overloaded null check catches a destroyed component before anything is touched.
		if (this == null) {
			yield break;
		}

		isSleeping = false;

		wormpart1.rigidbody.isKinematic = false;
		wormpart2.rigidbody.isKinematic = false;
		wormpart3.rigidbody.isKinematic = false;

		foreach (var joint in joints)
		{
			joint.useSpring = true;
		}

		// The last joint's spring aims straight, while Update keeps steering the first two.
		var lastSpring = joints[2].spring;
		lastSpring.targetPosition = 0;
		joints[2].spring = lastSpring;

		yield return new WaitForSeconds(1);

		// After a second the dampers are zeroed, leaving the springs undamped.
		foreach (var joint in joints)
		{
			var spring = joint.spring;
			spring.damper = 0;
			joint.spring = spring;
		}

		// Puts the timer one second short, so the first shot comes about a second later if the
		// target is in range.
		shootimer = reloadTime - 1;
		yield return new WaitForSeconds(2);
		// Strikes are held off for three seconds after waking.
		readyForStrike = true;
	}

	public override IEnumerator Strike()
	{
		var direction = Target.position - transform.position;
		// A target more than 2 units above aborts without clearing readyForStrike, so Update
		// retries next frame.
		if (direction.y > 2)
		{
			yield break;
		}

		readyForStrike = false;
		ResetTimer();

		var sign = Mathf.Sign(direction.x);
		// At or below the head, one impulse of 70; above it, a backswing of 20 and then 80.
		if (direction.y <= 0)
		{
			wormpart1.rigidbody.AddForce(Vector3.right * 70 * sign, ForceMode.VelocityChange);
			yield return new WaitForSeconds(0.1f);
		}
		else
		{
			wormpart1.rigidbody.AddForce(Vector3.left * 20 * sign, ForceMode.VelocityChange);
			yield return new WaitForSeconds(0.1f);
			wormpart1.rigidbody.AddForce(Vector3.right * 80 * sign, ForceMode.VelocityChange);
			yield return new WaitForSeconds(0.2f);
		}

		// Zeroing x and y stops the lunge while keeping z; the one-second wait that follows is the
		// strike cooldown.
		var partVelocity = wormpart1.rigidbody.velocity;
		partVelocity.x = 0;
		partVelocity.y = 0;
		wormpart1.rigidbody.velocity = partVelocity;
		yield return new WaitForSeconds(1);

		readyForStrike = true;
	}

	public override IEnumerator Fire()
	{
		if (!HasTarget || IsGameWon || isSleeping)
		{
			yield break;
		}

		shooting = true;
		ResetTimer();

		Sound.Play(this, "Load", 1.0f, 1.0f);
		Sound.Play(this, "Load2", 1.0f, 1.0f);

		var sign = Mathf.Sign(Target.position.x - transform.position.x);
		// Windup pulls the segment back by 16, then it lunges forward by 100 before the shot.
		wormpart1.rigidbody.AddForce(Vector3.left * 16 * sign, ForceMode.VelocityChange);
		yield return new WaitForSeconds(0.4f);

		// A knockout or death during the wait has cleared shooting, which cancels the shot.
		if (!shooting) {
			yield break;
		}

		wormpart1.rigidbody.AddForce(Vector3.right * 100 * sign, ForceMode.VelocityChange);
		yield return new WaitForSeconds(0.1f);

		if (!shooting) {
			yield break;
		}

		var partVelocity = wormpart1.rigidbody.velocity;
		partVelocity.x = 0;
		partVelocity.y = 0;
		wormpart1.rigidbody.velocity = partVelocity;
		var currentBullet = Instantiate(projectile, transform.position + new Vector3(0, 1.2f, 0), transform.rotation) as Rigidbody;

		var direction = Target.position - transform.position;
		// The cast to Vector2 drops z, so aiming happens in the x-y plane.
		direction = ((Vector2)direction).ClampAngle(shootAngle, true);

		var velocity = direction.normalized * projectileSpeed;
		var distance = direction.magnitude;
		// The cross product gives a perpendicular that points up for either x sign; at distance 20
		// the offset magnitude is 5 - 3 = 2, ±2 random.
		var offset = Vector3.Cross(direction, Vector3.forward * -Mathf.Sign(direction.x)).normalized
					 * (distance / 4 + projectileSpeedY + Random.Range(-randomProjectileSpeed, randomProjectileSpeed));

		currentBullet.velocity = velocity + offset;
		// visualHead is destroyed by Die, hence the presence check only here.
		if (visualHead) Physics.IgnoreCollision(currentBullet.collider, visualHead.collider);
		Physics.IgnoreCollision(currentBullet.collider, wormpart1.collider);
		Physics.IgnoreCollision(currentBullet.collider, wormpart2.collider);
		Physics.IgnoreCollision(currentBullet.collider, wormpart3.collider);

		Sound.Play(this, "Shoot", 1.0f, 1.0f);
		shooting = false;
		currentBullet.SendMessage("OnShoot", wormpart1, SendMessageOptions.DontRequireReceiver);
	}

	public override HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
	{
		// Hits landing during a knockout are ignored entirely.
		if (isKnockedOut) {
			return HurtResponse.None;
		}

		// Bullet-category attacks kill even a sleeping worm.
		if (Hurt.Category(type) == HurtType.BulletAttack) {
			StartCoroutine(Die(sender, type));
			return HurtResponse.KillMe | HurtResponse.RestoreTimedBomb;
		}

		if (isSleeping) {
			return HurtResponse.None;
		}

		if (Hurt.Category(type) == HurtType.ExplosiveAttack || type == (HurtType.ShootAttack | HurtType.RocketAttack | HurtType.RealityAttack | HurtType.Explosion)) {
			return HurtResponse.ProtectNonDie;
		}

		// These are exact flag combinations; the same set plus any extra flag does not match and
		// falls through.
		if (type == (HurtType.Swarm | HurtType.PopOut | HurtType.RealityAttack | HurtType.TimedBombBullet) ||
			type == (HurtType.Swarm | HurtType.Skydive | HurtType.RealityAttack | HurtType.TimedBombBullet) ||
			type == (HurtType.Bullet | HurtType.Skydive | HurtType.RealityAttack | HurtType.TimedBombBullet) ||
			type == (HurtType.Bullet | HurtType.Skydive | HurtType.RealityAttack | HurtType.TimedBombBullet | HurtType.RealityTimedBombBullet) ||
			type == (HurtType.Bullet | HurtType.Bounce | HurtType.RealityAttack | HurtType.TimedBombBullet) ||
			type == (HurtType.Bullet | HurtType.Bounce | HurtType.RealityAttack | HurtType.TimedBombBullet | HurtType.RealityTimedBombBullet))
		{
			StartCoroutine(Die(sender, type));
			return HurtResponse.KillMe | HurtResponse.RestoreTimedBomb;
		}

		// Any other hit costs one hitpoint and postpones the next shot.
		ResetTimer();

		Sound.Play(this, "Hurt", 1.0f, 1.0f);
		hitpoints--;

		if (hitpoints < 1) {
			StartCoroutine(Die(sender, type));
		}
		else {
			StartCoroutine(KnockedOut());
		}

		return HurtResponse.KillMe | HurtResponse.RestoreTimedBomb | HurtResponse.ProtectNonDie;
	}

	public override IEnumerator KnockedOut()
	{
		isKnockedOut = true;
		shooting = false;

		var sign = Mathf.Sign(Target.position.x - transform.position.x);
		var partVelocity = wormpart1.rigidbody.velocity;
		partVelocity.x = -20 * sign;
		wormpart1.rigidbody.velocity = partVelocity;
		// 30% of the time the head tips back and turning slows; otherwise it shakes for one
		// second.
		if (Random.value < 0.3f)
		{
			headSpeedFactor = 0;
			var angles = transform.localEulerAngles;
			angles.x = -90;
			transform.localEulerAngles = angles;
			yield return new WaitForSeconds(1);
		}
		else
		{
			enableLookAt = false;

			var startTime = Time.time;
			var headshake = 60f;
			// Faces 90° or 270° depending on the target's side.
			var baseY = 90 + (sign == -1 ? 180 : 0);

			transform.localEulerAngles = new Vector3(15, baseY, 0);

			while (Time.time - startTime < 1)
			{
				var angles = transform.localEulerAngles;
				// The shake runs at 3 Hz, and its amplitude decays from 60° by 30° per second.
				angles.y = baseY + Mathf.Sin((Time.time - startTime) * 2 * Mathf.PI * 3) * headshake;
				transform.localEulerAngles = angles;
				headshake -= 30 * Time.deltaTime;

				yield return null;
			}

			enableLookAt = true;
		}

		// After recovering, the worm strikes if the target is close, or fires if it is within 10
		// units.
		var targetDistance = (Target.position - worm.transform.position).magnitude;
		if (targetDistance <= strikeRange)
		{
			StartCoroutine(Strike());
			yield return new WaitForSeconds(0.5f);
		}
		else if (targetDistance <= 10)
		{
			StartCoroutine(Fire());
			yield return new WaitForSeconds(0.5f);
		}

		isKnockedOut = false;
		shootimer = reloadTime - 1;
	}

	public override IEnumerator Die(MonoBehaviour sender, HurtType type)
	{
		// Setting isSleeping stops Update and any pending Fire.
		isSleeping = true;
		GlobalEvents.Bus.Fire("HITPOINTS_DEPLETED", this, new HitpointsEventArgs(1, 0, sender, type));
		shooting = false;
		Instantiate(explosion, transform.position, transform.rotation);
		Destroy(visualHead);

		var sign = Mathf.Sign(Target.position.x - transform.position.x);
		var partVelocity = wormpart1.rigidbody.velocity;
		partVelocity.x = -50 * sign;
		wormpart1.rigidbody.velocity = partVelocity;

		// so it doesn't die again by timer, etc.
		wormpart1.GetComponent<StrangeObject>().Id = string.Empty;
		wormpart2.GetComponent<StrangeObject>().Id = string.Empty;
		wormpart3.GetComponent<StrangeObject>().Id = string.Empty;

		wormpart3.layer = 16; // use head layer for smoother inProj animation
		wormpart2.layer = 16;
		wormpart1.layer = 16;

		// Joint 1 goes limp now; the branch below turns it back on undamped.
		joints[1].useSpring = false;

		// Except for this exact type, the tail is detached and jerked by toggling kinematic in
		// short steps.
		if (type != (HurtType.Swarm | HurtType.TimedBombBullet | HurtType.RealityAttack))
		{
			yield return new WaitForSeconds(0.4f);
			joints[1].useSpring = true;
			var spring = joints[1].spring;
			spring.damper = 0;
			joints[1].spring = spring;

			wormpart3.rigidbody.isKinematic = true;
			// Destroying the third hinge frees wormpart3 from its joint.
			Destroy(joints[2]);

			yield return new WaitForSeconds(1);

			wormpart3.rigidbody.isKinematic = false;
			yield return new WaitForSeconds(0.3f);
			wormpart3.rigidbody.isKinematic = true;
			yield return new WaitForSeconds(0.1f);
			wormpart3.rigidbody.isKinematic = false;
			yield return new WaitForSeconds(0.4f);
			wormpart3.rigidbody.isKinematic = true;
			yield return new WaitForSeconds(0.1f);
		}

		wormpart3.rigidbody.isKinematic = false;
		// The remains stay simulated for five seconds before DestroyNicely removes the worm.
		yield return new WaitForSeconds(5);
		worm.DestroyNicely();
	}
}
