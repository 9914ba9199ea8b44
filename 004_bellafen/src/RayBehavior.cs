/*
 * Maps hit and miss events of the ray named rayName to hitAction and missAction. A hit can pass
 * the direction to the hit point, the surface normal or nothing. A hit on an object outside the
 * default collision mask, or outside the listed relations, is handled as a miss.
 */
using UnityEngine;

public class RayBehavior : WightBehavior {
	
	public string rayName;
	[WightAction]
	public string hitAction;
	[WightAction]
	public string missAction;
	public Argument argument = Argument.Normal;
	public bool onlyWithCollision;
	public string[] limitHitsToRelations;
	
	public enum Argument {
		None,
		Direction,
		Normal
	}
	
	
	[Helper]
	protected LayerHelper layers;
	
	
	protected override void UpdateConsumers(bool register) {
		base.UpdateConsumers(register);
		
		events.Consume<CollisionRayHitEventArgs>("RAY_HIT", OnRayHit, register);
		events.Consume<CollisionRayEventArgs>("RAY_MISS", OnRayMiss, register);
	}
	
	protected void OnRayHit(object sender, CollisionRayHitEventArgs args) {
		if(!enabled)
			return;
		
		if(args.Name == rayName && !string.IsNullOrEmpty(hitAction)) {
			GameObject go = args.Info.collider.PhysicsRoot();
			// The object's layer is turned into a bit, e.g. layer 8 tests bit 256 of the mask.
			if(onlyWithCollision && ((1 << go.layer) & layers.DefaultCollisionMask) == 0) {
				// The hit args are passed on as miss args, so missAction runs when it is set.
				OnRayMiss(sender, args);
				return;
			}
			
			if(limitHitsToRelations != null && limitHitsToRelations.Length > 0 && !Relations.Is(go, limitHitsToRelations)) {
				OnRayMiss(sender, args);
				return;
			}
			
			// Direction is the unnormalized vector from the wight to the hit point; with None, arg
			// stays null and the action runs without an argument.
			object arg = null;
			if(argument == Argument.Direction)
				arg = args.Info.point - Core.transform.position;
			else if(argument == Argument.Normal)
				arg = args.Info.normal;
			
			if(arg != null)
				Core.ExecuteAction(hitAction, this, arg);
			else
				Core.ExecuteAction(hitAction, this);
		}
	}
	
	protected void OnRayMiss(object sender, CollisionRayEventArgs args) {
		if(!enabled)
			return;
		
		if(args.Name == rayName && !string.IsNullOrEmpty(missAction))
			Core.ExecuteAction(missAction, this);
	}
}
