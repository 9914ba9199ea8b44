/*
 * Spawns a copy of instantiateMe at this object's position and rotation every time the object is
 * enabled.
 */
using UnityEngine;

public class InstantiateOnEnable : MonoBehaviour {
	public GameObject instantiateMe;
void Start () {
}
void OnEnable () {
	Instantiate(instantiateMe, transform.position, transform.rotation);
}
void Update () {
}
public void LosingFur () {
}
}
