/*
 * Breaks a stick into a short piece and a long piece thrown upward when it takes one of a set of
 * hurt types or when OnLose is called. While it is picked up, hurts cannot break it.
 */
using System;
using UnityEngine;

public class StickBreaking : MonoBehaviour, IHurt {
	public Rigidbody BrokenStickShort;
	public Rigidbody BrokenStickLong;	
	
	private bool pickedUp = false;

	public void OnPickup() {
		pickedUp = true;
	}
	
	public void OnDrop() {
		pickedUp = false;
		// A dropped stick becomes a trigger and no longer collides physically.
		if(!collider.isTrigger) {
			collider.isTrigger = true;
		}
	}
	
	public void OnLose() {
		BreakinApart();
	}
	
	public void BreakinApart() {
		Rigidbody part1 = (Rigidbody)UnityEngine.Object.Instantiate(BrokenStickShort, transform.position + new Vector3(0, 2, 0), transform.rotation);
		// Int Random.Range excludes its maximum, so x is -20 to 19 and y is 10 to 24.
		part1.velocity = new Vector3(UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(10, 25), 0);
		part1.AddTorque(0, 0, UnityEngine.Random.Range(500, 700));
		
		Rigidbody part2 = (Rigidbody)UnityEngine.Object.Instantiate(BrokenStickLong, transform.position + new Vector3(0, 1, 0), transform.rotation);
		part2.velocity = new Vector3(UnityEngine.Random.Range(-5, 5), 10, 0);
		part2.AddTorque(0, 0, UnityEngine.Random.Range(200, 300));
		
		UnityEngine.Object.Destroy(gameObject);
	}

	public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType) {
		if ((!pickedUp) &&
				(hurtType==HurtType.Pine || hurtType==HurtType.Braun || hurtType==HurtType.SpikeTrap || hurtType==HurtType.Pomegranate || hurtType==HurtType.ChargabelGround || hurtType==HurtType.SpearTrap || (hurtType==HurtType.Honey && UnityEngine.Random.value>0.5f) || (hurtType==HurtType.DropdownPlatform && UnityEngine.Random.value>0.6f))) {
			BreakinApart();
			return HurtResponse.Killed | HurtResponse.Walked; // obacht
		}
		return HurtResponse.Ignored;
	}
}
