/*
 * On start, spawns a rope prefab under this object, linking the connection point (or this
 * transform) to target, then removes this component; without a target nothing spawns.
 */
using UnityEngine;

public class CreateNewRopeOnStartup : MonoBehaviour {
	
	public GameObject ropePrefab;
	public Transform localConnectionPoint;
	public Transform target;
	// Use this for initialization
	void Start () {

		if (!localConnectionPoint) localConnectionPoint = this.transform;
		if (target) {
			GameObject rope = Instantiate(ropePrefab, transform.position, transform.rotation) as GameObject;
			rope.transform.parent = transform;
			rope.GetComponent<NewRope>().target1 = localConnectionPoint;
			rope.GetComponent<NewRope>().target2 = target;
			}
		Destroy(this);
	}
}
