/*
 * Keeps deactivated prefab instances in a queue for each prefab so they can be reused instead of
 * created anew. SharedInstance finds or creates the pool in the scene, and Awake claims the shared
 * slot if it is still free and preheats the inspector list. Get takes the oldest pooled instance
 * or creates one, and Return deactivates an instance and queues it again. The caller must pass
 * Return the same prefab it used in Get, since the prefab is the queue key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PrefabPool : MonoBehaviour
{
	[Serializable]
	public class PreheatInfo
	{
		public GameObject prefab;
		public int instances;
	}
	
	private static PrefabPool _sharedInstance;
	protected Dictionary<GameObject, Queue<GameObject>> pool = new Dictionary<GameObject, Queue<GameObject>>();
	public PreheatInfo[] preheat;
	
	public static PrefabPool SharedInstance
	{
		get
		{
			if (_sharedInstance == null)
			{
				_sharedInstance = FindObjectOfType(typeof(PrefabPool)) as PrefabPool;
				if (_sharedInstance == null)
				{
					var poolObj = new GameObject("PrefabPool");
					_sharedInstance = poolObj.AddComponent<PrefabPool>();
				}
			}
			
			return _sharedInstance;
		}
	}
	
	public void Preheat(GameObject prefab, int instances)
	{
		for (int i = 0; i < instances; i++)
		{
			Return(prefab, CreateInstance(prefab));
		}
	}
	
	public GameObject Get(GameObject prefab)
	{
		GameObject instance = null;
		if (pool.ContainsKey(prefab) && pool[prefab].Count > 0)
		{
			instance = pool[prefab].Dequeue();
		}
		else
		{
			// Instances created here because the queue is empty skip the PreloadState step that
			// preheated instances get.
			instance = Containers.CreateInstance<GameObject>(prefab);
		}
		
		instance.transform.parent = null;
		instance.SetActive(true);
		
		return instance;
	}
	
	public GameObject Get(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		GameObject instance = Get(prefab);
		instance.transform.position = position;
		instance.transform.rotation = rotation;
		
		return instance;
	}
	
	public void Return(GameObject prefab, GameObject instance)
	{
		instance.SetActive(false);
		instance.transform.parent = transform;
		
		if (!pool.ContainsKey(prefab))
		{
			pool[prefab] = new Queue<GameObject>();
		}
		
		pool[prefab].Enqueue(instance);
	}
	
	protected GameObject CreateInstance(GameObject prefab)
	{
		GameObject obj = Containers.CreateInstance<GameObject>(prefab);
		WightCore core = obj.GetComponent<WightCore>();
		if (core != null)
		{
			core.PreloadState();
		}
		
		return obj;
	}
	
	protected void Awake()
	{
		if (_sharedInstance == null)
		{
			_sharedInstance = this;
		}
		
		if (preheat != null && preheat.Length > 0)
		{
			foreach (PreheatInfo info in preheat)
			{
				Preheat(info.prefab, info.instances);
			}
		}
	}
}
