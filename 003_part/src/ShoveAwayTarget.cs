/*
 * Destroys itself on a trigger contact from an object on layer 8 or 9; hurt has no effect on it.
 */
using UnityEngine;

[System.Serializable]
public class ShoveAwayTarget : MonoBehaviour, IHurt
{
	public ShoveAwayTarget()
	{
		
	}
	
	public virtual void Start()
	{
	}
	
	public virtual void Update()
	{
		
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == 8 || other.gameObject.layer == 9) Destroy(gameObject);
	}
	
	public virtual HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType)
	{
	    return HurtResponse.None;
	}
}
