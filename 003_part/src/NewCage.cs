/*
 * Breakable cage that takes hits through IHurt and shatters into three physics pieces. ReceiveHurt
 * removes one hit point for strong strikes and weapon hits and answers with flinch, push and
 * sound; other hurt types change nothing. Update polls the points every frame and, once they fall
 * below one, starts the break coroutine. That coroutine spawns the pieces a single time and then
 * destroys the cage.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class NewCage : MonoBehaviour, IHurt
{

/// <summary>
/// The break starts when this drops below 1, so the default of 3 takes three counted hits (3, 2, 1,
/// 0).
/// </summary>
public float hitrpoints = 3;

public Rigidbody brokenCageBottom;
public Rigidbody brokenCageTop;
public Rigidbody brokenStickShort;

/// <summary>
/// Keeps the pieces from spawning more than once when Update starts several coroutines before the
/// destroy lands.
/// </summary>
bool broken;



public virtual void Update (){
	if (hitrpoints < 1){
		StartCoroutine(BreakinApart());
	}
}

public virtual IEnumerator BreakinApart(){
	yield return new WaitForSeconds (.01f);
	if (!broken){
	broken = true;
	Rigidbody bottom = Instantiate(brokenCageBottom, transform.position + new Vector3(0, 0 , 0), transform.rotation) as Rigidbody;
    Vector3 bottomVelocity = bottom.velocity;
    // Each piece takes the cage's horizontal velocity, scaled by 1.5, 2 or 1.2.
    bottomVelocity.x = GetComponent<Rigidbody>().velocity.x * 1.5f;
    bottom.velocity = bottomVelocity;
    bottom.AddTorque(0, 0 , Random.Range (0 , 100));


	Rigidbody top = Instantiate(brokenCageTop, transform.position + new Vector3(0, 0 , 0), transform.rotation) as Rigidbody;
    Vector3 topVelocity = top.velocity;
    topVelocity.x = GetComponent<Rigidbody>().velocity.x * 2;
    top.velocity = topVelocity;
    top.AddTorque(0, 0 , Random.Range (100 , 300));

	Rigidbody stick = Instantiate(brokenStickShort, transform.position + new Vector3(0, 0 , 0), transform.rotation) as Rigidbody;
    Vector3 stickVelocity = stick.velocity;
    stickVelocity.x = GetComponent<Rigidbody>().velocity.x * 1.2f;
    stick.velocity = stickVelocity;
    stickVelocity = stick.velocity;
    // The stick also gets a fixed upward speed of 6.
    stickVelocity.y = 6;
    stick.velocity = stickVelocity;
    stick.AddTorque(0, 0 , Random.Range (600 , 800));

	}
	Destroy(gameObject);
}

public virtual HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType hurtType){

	switch (hurtType){
		case HurtType.AttackedByStrongStrikeForward:
		case HurtType.AttackedByStrongStrike:
		case HurtType.AttackedByWeaponStrongStrikeUp:
		case HurtType.AttackedByWeaponStrongStrikeDown:
		case HurtType.AtackedByWeaponHitLeft:
		case HurtType.AtackedByWeaponHitRight:
		case HurtType.AttackedByWeaponStrongStrikeForward:
		
		hitrpoints -= 1;
		return HurtResponse.Flinch | HurtResponse.Pushed | HurtResponse.Sound;
	}
	return HurtResponse.None;
}
}
