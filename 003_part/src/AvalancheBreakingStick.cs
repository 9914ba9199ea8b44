/*
 * Breaks a stick into two flying pieces when it receives the one hurt type it reacts to, but only
 * while the object named Kamera is within 30 units of it horizontally; any hit beyond that range
 * is ignored.
 */
using System;
using UnityEngine;

public class AvalancheBreakingStick : MonoBehaviour, IHurt {
		
	public Rigidbody BrokenStickShort;
	public Rigidbody BrokenStickLong;
	public HurtType reactToHurt;
	public AvalancheBreakingStick() {
		reactToHurt = HurtType.Pine;
	}

	public void BreakinApart() {	
		Rigidbody part1 = (Rigidbody)UnityEngine.Object.Instantiate(BrokenStickShort, transform.position + new Vector3(0, 2, 0), transform.rotation);
		// Random.Range with int arguments excludes its maximum, so each piece flies right at 20 to
		// 34 units per second, and the short piece also gets a y speed of -5 to 9.
		part1.velocity = new Vector3(UnityEngine.Random.Range(20, 35), UnityEngine.Random.Range(-5, 10), 0);
		part1.AddTorque(0, 0, UnityEngine.Random.Range(500, 700));
		
		Rigidbody part2 = (Rigidbody)UnityEngine.Object.Instantiate(BrokenStickLong, transform.position + new Vector3(0, 1, 0), transform.rotation);
		part2.velocity = new Vector3(UnityEngine.Random.Range(20, 35), 5, 0);
		part2.AddTorque(0, 0, UnityEngine.Random.Range(200, 300));
		
		UnityEngine.Object.Destroy(gameObject);
	}

	public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType) {	

		Transform cam = GameObject.Find("Kamera").transform;
		if( Mathf.Abs( cam.position.x - transform.position.x ) > 30 )
		{
			return HurtResponse.Ignored;
		}

		if (hurtType == reactToHurt) {
			BreakinApart();
			return HurtResponse.Killed | HurtResponse.Walked; // obacht
		}
		
		return HurtResponse.Ignored;
	}
}
