/*
 * Moves the object down by moveDistance and back up, forever, handing each leg to Animate.To with
 * moveSpeed and waiting moveSpeed seconds before the next.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class TotemMover : MonoBehaviour {
	
	public float moveDistance = 10;
	public float moveSpeed = 10;

	public void Start ()
	{
		StartCoroutine(Move());
	}

	public IEnumerator Move ()
	{
		while (true)
		{
			Vector3 target = new Vector3(transform.position.x, transform.position.y-moveDistance, transform.position.z);
			Bellafen.Tweener.Animate.To(transform, moveSpeed, "position", target);
			
			yield return new WaitForSeconds(moveSpeed);
			
			// The upward target is taken from where the object ended up, not from its starting
			// height.
			target = new Vector3(transform.position.x, transform.position.y+moveDistance, transform.position.z);
			Bellafen.Tweener.Animate.To(transform, moveSpeed, "position", target);
			
			yield return new WaitForSeconds(moveSpeed);
		}
	}
}
