/*
 * Each fixed step, treats the wight as sliding while it is grounded on a slope steeper than
 * walkMaxSlope. Starting a slide pushes the "slide" walk material and plays the slide sound.
 * Stopping pops that material and stops the animation and the sound. While sliding,
 * UpdateAnimation picks the crawl or slide loop from facing versus slope.
 */
using UnityEngine;

public class SlideBehavior : WightBehavior {
	
	public AnimationDef crawlAnimation;
	public AnimationDef slideAnimation;
	public float walkMaxSlope = 49;
			
	protected bool isSliding;
	protected AnimationHelper.AnimationData animationData;
	protected SoundDef soundData;
	
	
	[Helper]
	protected SpatialHelper spatial;
	[Helper]
	protected GroundingHelper grounding;
	[Helper]
	protected PhysicMaterialHelper material;
	[Helper]
	protected AnimationHelper animator;
	[Helper]
	protected SoundHelper sounds;
	
	
	protected void FixedUpdate() {
		if(!IsLoaded)
			return;
		
		bool sliding = false;
		if(grounding.IsGrounded && grounding.GroundSlope > walkMaxSlope)
			sliding = true;
		
		if(!isSliding && sliding)
			StartSlide();
		else if(isSliding && !sliding)
			StopSlide();
		
		if(isSliding)
			UpdateAnimation();
	}
	
	protected void StartSlide() {
		isSliding = true;
		// Push and Pop use the same "slide" key, so each start must be matched by a stop.
		material.Push("slide", PhysicMaterialConfig.MaterialType.WalkMaterial, -1);
		
		soundData = sounds.Play("Slide");
	}
	
	protected void StopSlide() {
		isSliding = false;
		material.Pop("slide");
		
		animator.Stop(animationData);
		animationData = null;
		
		sounds.Stop(soundData);
	}
	
	protected void UpdateAnimation() {
		// Mathf.Sign returns 1 for zero, so a flat x component counts as positive.
		float dirSign = Mathf.Sign(SpatialHelper.direction[spatial.CurrentDirection()].x);
		float slopeSign = Mathf.Sign(grounding.GroundNormal.x);
		
		// A ground normal leans toward the downhill side, so matching signs mean facing downhill
		// (slide) and opposite signs mean facing uphill (crawl).
		bool crawl = dirSign != slopeSign;
		// Restarts only when the wanted definition differs, so the looping clip keeps playing
		// across frames.
		if(crawl && (animationData == null || animationData.definition != crawlAnimation)) {
			animator.Stop(animationData);
			animationData = animator.Play(crawlAnimation, true);
		} else if(!crawl && (animationData == null || animationData.definition != slideAnimation)) {
			animator.Stop(animationData);
			animationData = animator.Play(slideAnimation, true);
		}
	}
}
