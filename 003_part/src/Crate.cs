/*
 * Breakable crate. A hard hit, or any hurt that is not an explosion, starts InToPieces. That
 * coroutine spawns the debris prefab, waits 0.1 s, spawns the content tossed upward and destroys
 * the crate.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Crate : MonoBehaviour, IHurt
{
	public GameObject crateDestroyed;
	public bool destroyed;
	public GameObject content;
	
	private float myVelocityX;
	
	public float destroyForce;
	
	public Crate()
	{
		destroyForce = 45f;
	}
	
	public virtual void Start()
	{
		
	}
	
	public virtual IEnumerator OnCollisionEnter(Collision collider)
	{
	    // A hit counts only against a body without a rigidbody or against another crate, and only
	    // above destroyForce relative speed (45 by default).
	    if(!collider.rigidbody || collider.gameObject.Is("crate"))
	        if(collider.relativeVelocity.magnitude>destroyForce)
	    	{
	    		// The x speed is stored before the wait, so InToPieces can pass a share of it to
	    		// the content.
	    		myVelocityX = transform.rigidbody.velocity.x;
	    		yield return new WaitForSeconds(0.1f);
	        	StartCoroutine(InToPieces());
	        }
	}
	
	public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type)
	{
	    // Explosions leave the crate whole and return None.
	    if(Hurt.Category(type)==HurtType.Explosion) return HurtResponse.None;

	    StartCoroutine(InToPieces());
	    return HurtResponse.Lethal | HurtResponse.Broken;
	}
	
	public virtual IEnumerator InToPieces()
	{
		GameObject newContent = null;
	    // The destroyed flag keeps the collision path and the hurt path from breaking the same
	    // crate twice.
	    if(!destroyed)
	    {
	        destroyed = true;
	        if(crateDestroyed)
	        {
	            GameObject debris = (GameObject)Instantiate(crateDestroyed, transform.position, transform.rotation);
	
	        }
	        yield return new WaitForSeconds(0.1f);
	        if(content)
	        {    
	            newContent = (GameObject)Instantiate(content, transform.position+new Vector3(0,0,0), Quaternion.identity);
	        }

	        // The content gets a third of the stored x speed and 9 upward; for example, x speed 12
	        // gives (4,9,0).
	        if(newContent && newContent.rigidbody) newContent.rigidbody.velocity = new Vector3(myVelocityX/3,9,0);
	        Destroy(gameObject);
	    }   
	}
}
