/*
 * Counts entering colliders that Relations.Is marks as Big; with the default of 4, the fourth and
 * every later one gets drag 0.2.
 */
using UnityEngine;

[System.Serializable]
public class AvalancheSlower : MonoBehaviour {
	
	public int boulderCounter;
	public int slowBouldersAt = 4;
	
	public void Start () {
	}	
	public void OnTriggerEnter(Collider other) {
		if(Relations.Is(other.gameObject, "Big"))
		{
			boulderCounter++;
	
			if(boulderCounter >= slowBouldersAt) other.attachedRigidbody.drag = 0.2f;
		}
	}
}
