/*
 * Makes an object hop across the hero again and again. While ready, Update records its x distance
 * to the hero and starts Teleport, which flips it to the hero's other side with smoke at each
 * step.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

public class Teleporter : MonoBehaviour {
	public bool readyToTeleport;
	public GameObject telporterSmog;
	public GameObject hero;
	public float teleportDistance;
	// Use this for initialization
	public virtual void Start() { readyToTeleport = true; }
	
	// Update is called once per frame
	public virtual void Update() {
		if (readyToTeleport == true) {
			teleportDistance = transform.position.x - hero.transform.position.x;
			StartCoroutine_Auto(Teleport());
		}
	}

	public virtual IEnumerator Teleport() {
		// The flag is cleared before the first yield, so later Updates cannot start a second hop.
		readyToTeleport = false;
		yield return new WaitForSeconds(0.1f);
		Instantiate(telporterSmog, transform.position + new Vector3(0,0,0), transform.rotation);
		// The new x is x minus twice the distance, plus noise, which lands at the hero's x minus
		// the distance. Example: at x 20 with the hero at 5, it lands near -10, within ±10.
		transform.position = new Vector3((transform.position.x - ((2 * teleportDistance) + Random.Range(-10f, 10f))), transform.position.y, transform.position.z);
		transform.position = new Vector3(transform.position.x, (transform.position.y + 100), transform.position.z);
		transform.eulerAngles = new Vector3(transform.eulerAngles.x, (transform.eulerAngles.y + 180), transform.eulerAngles.z);
		yield return new WaitForSeconds(0.2f);
		Instantiate(telporterSmog, transform.position + new Vector3(0,-100,0), transform.rotation);
		yield return new WaitForSeconds(0.2f);
		// Dropping by 95 after the earlier lift of 100 leaves the object 5 units above its
		// starting height.
		transform.position = new Vector3(transform.position.x, (transform.position.y - 95), transform.position.z);
		Instantiate(telporterSmog, transform.position + new Vector3(0,0,0), transform.rotation);
		yield return new WaitForSeconds(0.1f);
		yield return new WaitForSeconds(Random.Range(0.2f, 2));
		readyToTeleport = true;
	}
}
