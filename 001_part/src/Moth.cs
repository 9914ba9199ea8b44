/*
 * Moves the object back and forth along x forever: a coroutine asks Animate.To to tween position
 * moveDistance to the right, then back left, over moveSpeed seconds each.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Bellafen.Tweener;

[Serializable]
public class Moth : MonoBehaviour
{
	public float moveDistance = 10;
	public float moveSpeed = 10;
	
	public virtual void Start()
	{
		StartCoroutine(Move());
	}
	
	public virtual IEnumerator Move()
	{
		while (true) {
			
			Vector3 target = new Vector3(transform.position.x + moveDistance, transform.position.y - 0, transform.position.z);		
			Animate.To(transform, moveSpeed, "position", target);
			
			// Waits moveSpeed seconds, the tween's duration, before reading the position for the
			// return leg.
			yield return new WaitForSeconds(moveSpeed);
			
			target = new Vector3(transform.position.x - moveDistance, transform.position.y + 0, transform.position.z);			
			Animate.To(transform, moveSpeed, "position", target);
			
			yield return new WaitForSeconds(moveSpeed);
		}
	}
}
