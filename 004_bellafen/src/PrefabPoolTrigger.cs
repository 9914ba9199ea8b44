/*
 * Spawns a pooled prefab when a matching object enters or leaves its trigger, and can send the
 * spawned object a message or have its WightCore run an action. Afterwards it either destroys
 * itself or waits out a reload time.
 */
using UnityEngine;
using System.Collections;

public class PrefabPoolTrigger : MonoBehaviour
{
	public bool onTriggerEnter;
	public bool onTriggerExit;
	
	public GameObject prefab;
	public Transform instantiatePosition;
	
	public int preheatCount;
	
	public string sendMessage;
	public string executeAction;
	
	public string actuatorRelation = "Player";
	public float reloadTime = float.PositiveInfinity;
	protected float triggerTime = float.NegativeInfinity;
	
	protected void Awake()
	{
		if (preheatCount > 0 && prefab != null)
		{
			PrefabPool.SharedInstance.Preheat(prefab, preheatCount);
		}
	}
	
	protected void OnTriggerEnter(Collider collider)
	{
		if (onTriggerEnter)
		{
			Trigger(collider.PhysicsRoot());
		}
	}
	
	protected void OnTriggerExit(Collider collider)
	{
		if (onTriggerExit)
		{
			Trigger(collider.PhysicsRoot());
		}
	}
	
	public void Trigger(GameObject actuator)
	{
		// With the default infinite reload time, negative infinity plus infinity is NaN and the
		// comparison is false, so the first trigger passes. With reloadTime 2 and a trigger at
		// time 10, calls before 12 return.
		if (triggerTime + reloadTime > Time.time) return;
		
		if (!string.IsNullOrEmpty(actuatorRelation))
		{
			if (!actuator.Is(actuatorRelation))
			{
				return;
			}
		}
		
		GameObject generated = PrefabPool.SharedInstance.Get(prefab);
		
		if (instantiatePosition != null)
		{
			generated.transform.position = instantiatePosition.position;
		}
		
		if (!string.IsNullOrEmpty(sendMessage))
		{
			generated.SendMessage(sendMessage, SendMessageOptions.DontRequireReceiver);
		}
		
		if (!string.IsNullOrEmpty(executeAction))
		{
			WightCore core = generated.GetComponent<WightCore>();
			if (core != null)
			{
				// The coroutine runs on the spawned core, so it continues even if this trigger
				// destroys itself just below.
				core.StartCoroutine(ExecuteActionCoroutine(core));
			}
		}
		
		// Destroy?
		if (float.IsPositiveInfinity(reloadTime))
		{
			Destroy(gameObject);
		}
	else
		{
			triggerTime = Time.time;
		}
	}
	
	protected IEnumerator ExecuteActionCoroutine(WightCore core)
	{
		while (!core.IsInitialized)
		{
			yield return new WaitForFixedUpdate();
		}
		
		core.ExecuteAction(executeAction);
	}
}
