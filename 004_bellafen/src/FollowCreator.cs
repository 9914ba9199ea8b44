/*
 * Moves this object to the instantiator's position every frame, once InstantiatedBy has set it.
 */
using UnityEngine;

public class FollowCreator : MonoBehaviour {
	public Transform creator;

	public void InstantiatedBy(GameObject instatiator) {
		creator = instatiator.transform;
	}
	
	protected void Update () {
		if(creator == null) {
			return;
		}
		transform.position = creator.position;
	}
}
