/*
 * Models a fruit that hangs from a hinged body. It attaches on its first collision and drops off
 * when hit hard, touched by the player, moved too fast, picked up or hurt. It bursts into a
 * destroyed prefab when burned or out of hitpoints.
 */
using System;
using UnityEngine;

public class Fruit : MonoBehaviour, IHurt {
	public bool ready = true;
	public int hitpoints = 5;
	public int detachVelocity = 5;
	public GameObject fruitDestroyed;
	
	public void Start()
	{

	}

	public void Update() {
		// ReceiveHurt only lowers hitpoints, so the burst happens on the next Update.
		if(hitpoints<1)
		{
			Burst();
		}
		if(gameObject.GetComponent("HingeJoint"))
		{
			if(rigidbody.velocity.magnitude>detachVelocity)
			{
				ApplyDamage();			
			}
		}
	}

	public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type) {
		if( Hurt.Category(type) == HurtType.OutImpact )
		{
			// Int Random.Range excludes its maximum: outward impacts take 1 or 2 points, break
			// impacts always 2 and cut impacts always 4. From 5, one cut leaves 1 and a second cut
			// bursts the fruit.
			hitpoints -= UnityEngine.Random.Range(1,3);
		}
		if( Hurt.Category(type) == HurtType.BreakImpact )
		{
			hitpoints -= UnityEngine.Random.Range(2,3);
		}
		if( Hurt.Category(type) == HurtType.CutImpact )
		{
			hitpoints -= UnityEngine.Random.Range(4,5);
		}
		// Any hurt, whatever its category, drops the fruit from its hinge.
		ApplyDamage();
		if (Hurt.Category(type) ==  HurtType.Burn     )
		{
			Burst();
		}
		return HurtResponse.Ignored;	
	}
	
	public void Burst()
	{
		UnityEngine.Object.Instantiate( fruitDestroyed, transform.position + new Vector3(0,0,0), transform.rotation);
		UnityEngine.Object.Destroy(gameObject);
	}
	
	public void OnPickup()
	{
		if(gameObject.GetComponent("HingeJoint"))
		{			
			UnityEngine.Object.Destroy(gameObject.GetComponent("HingeJoint"));
		}
	}
	
	public void OnCollisionEnter(Collision collision) {
		if(collision.relativeVelocity.magnitude>40||Relations.Is(collision.gameObject,"player"))
		{
			if(gameObject.GetComponent("HingeJoint"))
			{
				ApplyDamage();
			}
		}
		// ready is cleared on the first collision, so only that collision can attach the fruit.
		if(!ready) {
			return;
		}
		ready = false;
		if((collision.rigidbody)&&(collision.transform.hingeJoint)) {
			if(gameObject.hingeJoint==null)
			{
				gameObject.AddComponent("HingeJoint");
        	    // The hinge sits 0.3 below the center and turns about the z axis.
        	    hingeJoint.anchor = new Vector3(0,-0.3f,0);
            	hingeJoint.axis = Vector3.forward;
			}
			hingeJoint.connectedBody = collision.rigidbody;
		}
	}
	
	public void ApplyDamage() {
		if(gameObject.GetComponent("HingeJoint"))
		{
			UnityEngine.Object.Destroy(gameObject.GetComponent("HingeJoint"));
		}
	}
}
