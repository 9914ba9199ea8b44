/*
 * Handles hurts and contact for a larva segment and forwards both to the LarvaAI on the larva
 * object. Hurts choose a death timing by type and wake the AI; touching anything but the larva's
 * own segments bites it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LarvaTrigger : MonoBehaviour, IHurt {

	public GameObject larva;
	public GameObject head;
	public GameObject middle;
	public GameObject tail;
	public GameObject larvaDead;
	public GameObject particlesDead;
	private LarvaAI larvaAI;

	public virtual void Start ()
	{
		larvaAI = (LarvaAI)larva.GetComponent(typeof(LarvaAI));
	}

	public virtual HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType hurtType)
	{
		if(hurtType == HurtType.MedeaWeapon)
		{
			return HurtResponse.Ignored;
		}
		// Poison, the Okeanos weapon and Rhea fire kill on the next frame, a Rhea punch after four
		// seconds.
		if((hurtType == HurtType.MedeaPoison || hurtType == HurtType.MedeaPoisonBig || hurtType == HurtType.OkeanosWeapon))
		{
			StartCoroutine(Die());
		}
		if(hurtType == HurtType.RheaFire)
		{
			StartCoroutine(Die());
		}
		if(hurtType == HurtType.RheaWeapon)
		{
			StartCoroutine(DieAfterPunch());
		}

		if (larvaAI)
			StartCoroutine(larvaAI.ActivateByHurt(hurtType));

		// One hurt in a hundred returns the stronger block response.
		if(Random.value <= 0.01f)
		{
			return HurtResponse.AlwaysBlock | HurtResponse.IgnoreWhenAlreadyHurt;
		}
		return HurtResponse.Block;
	}

	public virtual void OnCollisionStay (Collision collision)
	{	
		if(collision.gameObject == head || collision.gameObject == middle || collision.gameObject == tail)
		{
			return;
		}
		
		// Runs every physics step of contact, so the bite repeats for as long as the contact
		// lasts.
		Hurt.Apply(this, collision.gameObject, HurtType.LarvaBite);
		
		if(collision.gameObject.Is("player"))
		{
			larva.SendMessage("ActivateByTouch", SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual IEnumerator Die ()
	{
		yield return new WaitForSeconds(0);
		if (larvaAI)
			StartCoroutine(larvaAI.Die());
	}

	public virtual IEnumerator DieAfterPunch ()
	{
		yield return new WaitForSeconds(4);
		if (larvaAI)
			StartCoroutine(larvaAI.Die ());
	}




}
