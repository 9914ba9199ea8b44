/*
 * Marks its GameObject in Awake to survive scene loads; the constructor, Start and Update do
 * nothing.
 */
using System;
using UnityEngine;


	
	
[System.Serializable]
public class DontDestroyOnLoad : MonoBehaviour
{
	
	public DontDestroyOnLoad()
	{
		
		
	}
	
	
	public virtual void Start()
	{


	}

	public virtual void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);	//Keeps the gameObject alive in-between levels
	}
	
	public virtual void Update()
	{


	}


}
