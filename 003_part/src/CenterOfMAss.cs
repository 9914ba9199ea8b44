/*
 * Raises the rigidbody's centre of mass half a unit at start.
 */
using System;
using UnityEngine;


[System.Serializable]
public class CenterOfMAss : MonoBehaviour
{
	
	public CenterOfMAss()
	{
		
	}
	
	
	public virtual void Start()
	{
		rigidbody.centerOfMass = new Vector3(0,0.5f,0);
	}

}
