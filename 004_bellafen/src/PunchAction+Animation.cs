/*
 * The punch coroutine turns toward the action direction, optionally lunges, starts the punch
 * animations and waits out timeToAction before checking grounding. It then punches with the
 * spheres, once or every fixed step for punchDuration. The results of all passes are merged into
 * one PunchResult, which picks the hit or miss sound and a single follow-up action run after
 * Complete. After each wait, IsExecuting is checked again, so an abort during a wait ends the
 * coroutine without completing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class PunchAction
{
	/// <summary>
	/// Turns (after turnDelay), plays the punch and leg animations, waits timeToAction, then
	/// punches with the spheres, once or for punchDuration, and runs the follow-up of what was hit.
	/// </summary>
	protected IEnumerator PunchAnimationCoroutine(EmptyTargetWightActionContext context)
	{
		Vector3 actionDir = spatial.ActionDirection(context);
		
		if (turnToTarget) {
			if (turnDelay > 0) {
				yield return new WaitForSeconds(turnDelay);
			}
			Core.ExecuteAction("turn", actionDir, turnSpeedFactor);
		}
		
		if (jumpStrength > 0 && jumpDirection.sqrMagnitude > 0) {
			// VelocityChange adds jumpStrength as an instant change of speed, whatever the mass.
			Core.rigidbody.AddForce(spatial.HorizontalDirection(jumpDirection, actionDir.x) * jumpStrength, ForceMode.VelocityChange);
		}
		
		context.animationData = animator.PlayOnce(punchAnimation);
		if (punchLegAnimation != null) {
			context.animationData2 = animator.PlayOnce(punchLegAnimation);
		}
		float totalTime = animator.GetLength(context.animationData, false);
		
		sounds.Play(this, "Punch");
		
		float waitStart = Time.time;
		// Polls each frame instead of one WaitForSeconds, so an abort ends the wait at once.
		while (context.IsExecuting && waitStart + timeToAction > Time.time) {
			yield return null;
		}
		if (!context.IsExecuting) {
			yield break;
		}
		// Grounding is checked only after the wind-up, so a wight that left the required grounding
		// meanwhile aborts instead of hitting.
		if (!grounding.CheckRestriction(groundingRestriction)) {
			Abort(context);
			yield break;
		}
		
		float startedPunching = Time.time;
		// hurtObjects lives across all passes and goes to every SpherePunch; hitObjects is cleared
		// each pass, so only that pass's hits are matched against punchTarget.
		HashSet<GameObject> hurtObjects = new HashSet<GameObject>();
		List<GameObject> hitObjects = new List<GameObject>();
		PunchResult togetherResult = PunchResult.NoHit;
		// With punchDuration 0 the loop condition is false after the first pass, so it punches
		// exactly once without yielding.
		do {
			Vector3 dir = direction;
			// Mirrors the configured x to the side the wight faces.
			dir.x *= SpatialHelper.direction[spatial.CurrentDirection()].x;
			dir.y *= (invertYDirectionWhileFlying && !grounding.IsGrounded) ? -1 : 1;
			
			hitObjects.Clear();
			PunchResult result = punch.SpherePunch(strength, dir, hurtType, spheres, hurtObjects, ignoreStandingOn, hitObjects, true, continuousPunch);
			// OR keeps every flag any pass produced.
			togetherResult |= result;
			
			if (!string.IsNullOrEmpty(punchTarget) && !string.IsNullOrEmpty(hitTargetAction)) {
				foreach (GameObject hit in hitObjects) {
					if (Relations.Is(hit, punchTarget)) {
						Core.ExecuteAction(hitTargetAction, this, hit);
						break;
					}
				}
			}
			
			if (punchDuration > 0) {
				yield return new WaitForFixedUpdate();
			}
		} while (startedPunching + punchDuration > Time.time
			&& (!abortPunchOnHit || hurtObjects.Count <= 0)
			&& context.IsExecuting);
		
		if (!context.IsExecuting) {
			yield break;
		}
		
		if ((togetherResult & PunchResult.EffectMask) == 0) {
			sounds.PlaySuffixed("Miss", this, "Punch");
		} else {
			sounds.PlaySuffixed("Hit", this, "Punch");
		}
		
		if (waitForAnimationEnd) {
			// Waits for the rest of the clip: totalTime 1.2, timeToAction 0.4 and punchDuration
			// 0.3 leave 0.5 s.
			yield return new WaitForSeconds(totalTime - timeToAction - punchDuration);
		}
		if (!context.IsExecuting) {
			yield break;
		}
		Complete(context);
		
		// Follow-ups after completing, so they may take the channel; breaking wins over dropping.
		string followUp = null;
		// Only one follow-up runs; after breaking and dropping, a critical hit comes before a
		// plain hurt or rigidbody hit.
		if (togetherResult.IsSet(PunchResult.BreakWeapon) && !string.IsNullOrEmpty(hitBreakAction)) {
			followUp = hitBreakAction;
		} else if (togetherResult.IsSet(PunchResult.DropWeapon) && !string.IsNullOrEmpty(hitDropAction)) {
			followUp = hitDropAction;
		} else if (togetherResult.IsSet(PunchResult.HitHurtCritical) && !string.IsNullOrEmpty(hitCriticalAction)) {
			followUp = hitCriticalAction;
		} else if ((togetherResult.IsSet(PunchResult.HitHurt) || togetherResult.IsSet(PunchResult.HitRigidbodies)) && !string.IsNullOrEmpty(hitAction)) {
			followUp = hitAction;
		}
		if (followUp != null) {
			Core.ExecuteAction(followUp, this, onlyWith);
		}
	}
}
