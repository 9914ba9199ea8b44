/*
 * Fires one or more projectile rigidbodies after a short wind-up. CanExecute enforces reloadTime
 * since the last shot, an optional maximum target distance, and a per-prefab limit on live
 * projectiles. That limit is kept in a static dictionary shared by every ShootAction. Execute
 * records the shot time and starts ShootCoroutine, which turns toward the action direction, plays
 * the load sound and animation, and waits timeToAction. It then spawns projectileCount shots with
 * direction, random angle and strength, spin and recoil, registers them, and waits out the
 * animation before completing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShootAction : WightAction
{
	[Helper]
	protected SpatialHelper spatial;
	[Helper]
	protected AnimationHelper animator;
	[Helper]
	protected TargetHelper targets;
	[Helper]
	protected SoundHelper sounds;
	public ContextTargetType target = ContextTargetType.None;
	public float targetMaxDistance = 0f;
	public Vector2 direction = new Vector2(1, 0);
	public float randomAngle;
	public float strength = 20f;
	public float randomStrength = 0f;
	public float angularStrength = 5f;
	public float randomAngularStrength = 0f;
	public Vector2 recoil;
	public Rigidbody projectile;
	public Vector2 initialPositionOffset;
	public int projectileCount = 1;
	public float timeToAction = 0.05f;
	public float reloadTime = 1f;
	public AnimationDef shootAnimation = new AnimationDef {
		animations = new AnimationClipDef[] { 
			new AnimationClipDef { animation = "punch" }, 
			new AnimationClipDef { animation = "punchReverse1" }, 
			new AnimationClipDef { animation = "punchReverse2" }
		},
		setup = AnimationConfig.SetupType.Shoot,
	};
	public int maxActiveProjectiles = 0;
	
	private float collisionActivateTime = 0.5f;
	
	/// <summary>
	/// Keyed by projectile prefab, so all shooters using one prefab share one limit; destroyed
	/// entries compare equal to null and are pruned in CanExecute.
	/// </summary>
	private static Dictionary<Rigidbody, List<Rigidbody>> activeProjectiles;
	
	private float lastShotTime;
	
	public ShootAction() {
		if (type == null) {
			type = "shoot";
		}
		contextType = typeof(EmptyTargetWightActionContext);
	}
	
	public override bool CanExecute(WightActionContext context)
	{
		if (lastShotTime + reloadTime > Time.time) {
			return false;
		}
		EmptyTargetWightActionContext c = context as EmptyTargetWightActionContext;
		// Sets the target type on the context before HasDirection and Direction are read below.
		c.TargetType = target;
		if (c.HasDirection && targetMaxDistance > 0) {
			// Squared comparison: targetMaxDistance 5 rejects directions longer than 5 units
			// (squared 25).
			if (c.Direction.sqrMagnitude > targetMaxDistance * targetMaxDistance) {
				return false;
			}
		}
		
		if (maxActiveProjectiles > 0) {
			if (activeProjectiles != null && activeProjectiles.ContainsKey(projectile)) {
				List<Rigidbody> projList = activeProjectiles[projectile];
				for (int i = projList.Count - 1; i >= 0; i--) {
					if (projList[i] == null) {
						projList.RemoveAt(i);
					}
				}
				if (projList.Count >= maxActiveProjectiles) {
					return false;
				}
			}
		}
		
		// With a target type set, the action also needs a direction to that target.
		return target == ContextTargetType.None || c.HasDirection;
	}
	
	public override void Execute (WightActionContext context)
	{
		base.Execute (context);
		
		// Stamped when the action starts, so reload time counts from the start rather than from
		// the moment of firing.
		this.lastShotTime = Time.time;
		
		StartCoroutine(ShootCoroutine((TargetWightActionContext)context));
	}
	
	protected IEnumerator ShootCoroutine(TargetWightActionContext context)
	{
		float totalTime = 0f;
		Vector3 actionDir = spatial.ActionDirection(context);
		SoundDef loadData = sounds.PlaySuffixed("Load", this, "Shoot");
		yield return StartCoroutine(Core.ExecuteActionAndWait("turn", actionDir, 1));
		
		if (!context.IsExecuting) {
			yield break;
		}
		
		context.animationData = animator.PlayOnce(shootAnimation);
		totalTime = animator.GetLength(context.animationData);

		yield return new WaitForSeconds(timeToAction);

		if (!context.IsExecuting) {
			yield break;
		}
		sounds.Stop(loadData);
		// The offset is placed using the facing given by actionDir.x.
		Vector3 sourcePosition = Core.transform.position + spatial.HorizontalPosition(initialPositionOffset, actionDir.x);
		List<Rigidbody> shots = new List<Rigidbody>();
		for (int i = 0; i < projectileCount; i++) {
			Rigidbody shot = Instantiate(projectile, sourcePosition, Core.transform.rotation) as Rigidbody;
			Vector3 shotDirection = spatial.HorizontalDirection(direction, actionDir.x);
			// The target direction is added as a unit vector before normalizing, blending the two:
			// (1,0) plus straight down gives a 45-degree downward shot.
			if (context.HasDirection) {
				shotDirection += context.Direction.normalized;
			}
			if (randomAngle > 0) {
				Vector2 polar = ((Vector2)shotDirection).ToPolar();
				polar.y += randomAngle * Mathf.Deg2Rad * Random.Range(-1f, 1f);
				shotDirection = polar.ToCartesian();
			}
			float shotStrength = strength + randomStrength * Random.Range(-1f, 1f);
			
			shotDirection.Normalize();
			shot.velocity = shotDirection * shotStrength;
			if (angularStrength != 0f || randomAngularStrength != 0f) {
				// The spin sign comes from the configured direction.x, not from the final shot
				// direction.
				int angDir = direction.x > 0 ? -1 : 1;
				shot.rigidbody.AddTorque(Vector3.forward * (angularStrength * angDir + randomAngularStrength * Random.Range(-1f, 1f)), ForceMode.Impulse);
			}
			if (recoil != Vector2.zero) {
				// Recoil is built pointing back (-x becomes -z) and up, then rotated into the
				// shot's look rotation, so it pushes the shooter opposite the shot.
				Vector3 recoilDir = new Vector3(0, recoil.y, -recoil.x);
				Quaternion rot = Quaternion.LookRotation(shotDirection);
				recoilDir = rot * recoilDir;
				Core.rigidbody.AddForce(recoilDir, ForceMode.Impulse);
			}
			// Each shot ignores the shooter and every earlier shot of the same volley for
			// collisionActivateTime, so a burst does not collide with itself.
			IgnoreCollision.For(shot.rigidbody, Core.rigidbody, collisionActivateTime);
			
			foreach (Rigidbody prevShot in shots) {
				IgnoreCollision.For(shot.rigidbody, prevShot.rigidbody, collisionActivateTime);
			}
			shot.SendMessage("OnShoot", Core.gameObject, SendMessageOptions.DontRequireReceiver);
			shots.Add(shot);
			// Shots are tracked only when a limit is set; the dictionary and each prefab's list
			// are created on first use.
			if (maxActiveProjectiles > 0) {
				if (activeProjectiles == null) {
					activeProjectiles = new Dictionary<Rigidbody, List<Rigidbody>>();
				}
				if (!activeProjectiles.ContainsKey(projectile)) {
					activeProjectiles[projectile] = new List<Rigidbody>();
				}
				activeProjectiles[projectile].Add(shot);
			}
		}
		sounds.Play(this, "Shoot");
		
		// Waits the rest of the animation so the action lasts its full length.
		yield return new WaitForSeconds(totalTime - timeToAction);
		Complete(context);
	}
	
	protected override void Cleanup (WightActionContext context, bool successful)
	{
		base.Cleanup (context, successful);
		animator.Stop(context.animationData);
	}
}
