/*
 * Hurts whatever it collides with, and is destroyed by any hurt outside the Collected category,
 * leaving destroyedPrefab behind if one is set.
 */
using UnityEngine;

public class Urchin : MonoBehaviour, IHurt
{
	private bool destroyed;
	public GameObject destroyedPrefab;
	
	protected void Start() {
		// Random size between 0.9 and 1.1 of the original.
		transform.localScale = Vector3.one * Random.Range(0.9f, 1.1f);
	}
	
	
	protected void OnCollisionEnter(Collision collision) {
		// Don't respond on collision
		if(destroyed)
			return;
		
		Hurt.Apply(this, collision.gameObject, HurtType.Spawned | HurtType.Piercing | HurtType.Directional);
	}
	
	public HurtResponse ReceiveHurt (MonoBehaviour sender, HurtType type)
	{
		
		// Don't get hurt by pickups
		if(destroyed || Hurt.Category(type) == HurtType.Collected)
			return HurtResponse.None;
		
		// Destroy takes effect only at the end of the frame, so this flag stops further collisions
		// and hurts in the meantime.
		destroyed = true;
		
		if(destroyedPrefab)
			Instantiate(destroyedPrefab, transform.position, transform.rotation);
		
		Destroy(gameObject);
		
		return HurtResponse.Die | HurtResponse.PlaySound | HurtResponse.RemoveCollider;
	}
}
