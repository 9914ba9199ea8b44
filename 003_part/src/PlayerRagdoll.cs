/*
 * Starts a ragdoll moving. A velocity stored by InstantiateVelocity before Start is copied to the
 * root and each body part, then each limb gets a random impulse.
 */
using UnityEngine;

[System.Serializable]
public class PlayerRagdoll : MonoBehaviour {

	public GameObject[] bodyparts;
	public GameObject[] limbs;
	private float limbForce = 5f;
	private Vector3 instantiateVelocity;
	
	public  void InstantiateVelocity ( Vector3 veloctiy ){
		instantiateVelocity = veloctiy;
	}
	
	public  void Start (){
		// Scaled to 70%; (10,0,0) becomes (7,0,0).
		GetComponent<Rigidbody>().velocity = instantiateVelocity*.7f;
		for (int i = 0; i < bodyparts.Length ; i++) {
			if (bodyparts[i]==null) continue;
			bodyparts[i].GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity;
		}
		for (int k = 0; k < limbs.Length ; k++) {
			if (limbs[k]==null) continue;
			// The impulse uses x from -5 to 5, y from 0 to 5, and no z.
			limbs[k].GetComponent<Rigidbody>().AddForce((Random.Range(-limbForce, limbForce)), Random.Range(0f, limbForce), 0f, ForceMode.Impulse);
		}
	}
	
	public  void Update (){
	}
	
	public  void Main (){
	}
}
