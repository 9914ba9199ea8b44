/*
 * Slows rigidbodies in a swamp trigger by scaling their x velocity by slowDownFactor on every stay
 * callback, except objects matching Is with Player or Big. A splash spawns 1 unit below any
 * rigidbody that enters or leaves. A player leaving also plays a splash sound at its position.
 */
using UnityEngine;

[System.Serializable]
public class Swamp : MonoBehaviour
{
	public GameObject splash;
	public float slowDownFactor;
	public Swamp()
	{
		slowDownFactor = 0.9f;
	}
	
	public virtual void Start()
	{
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		if(other.attachedRigidbody != null) Instantiate(splash, other.transform.position+new Vector3(0,-1,0), transform.rotation);
	}
	
	public virtual void OnTriggerStay(Collider other)
	{
		if(other.attachedRigidbody == null) return;
		if(other.gameObject.Is("Player","Big")) return;
		
		Vector3 velocity = other.attachedRigidbody.velocity;
		// At 0.9, x speed falls to about 0.5% after 50 stay callbacks, since 0.9^50 ≈ 0.005.
		velocity.x = velocity.x*slowDownFactor;
		other.attachedRigidbody.velocity = velocity;
	}
	
	public virtual void OnTriggerExit(Collider other)
	{
		if(other.attachedRigidbody != null) Instantiate(splash, other.transform.position+new Vector3(0,-1,0), transform.rotation);
		
		if(other.gameObject.Is("Player"))
		{
		   ISoundSource source = Sound.Play(this, "SplashSound", 1, 1);
		   // Sound.Play may return null, so the position is set only when a source exists.
		   if(source != null) source.SetPosition(other.transform.position);
		}
	}
}
