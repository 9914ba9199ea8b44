using UnityEngine;
using System.Collections;

// This script engages when a gnat mask is picked up by the player.

public class Mask : MonoBehaviour {
    public GameObject eyeLeft;
    public GameObject eyeRight;
    public bool disable;

    /// <summary>
    /// With disable set, the script removes itself so pickups no longer show the eyes.
    /// </summary>
    void Start () {
	if(disable == true) Destroy (this);
}

	void Update () {
}
	void OnPickup () {
	eyeLeft.renderer.enabled = true;
	eyeRight.renderer.enabled = true;
}
	/// <summary>
	/// Waiting zero seconds delays the hiding by one frame.
	/// </summary>
	IEnumerator OnDrop () {
	yield return new WaitForSeconds (0);
	eyeLeft.renderer.enabled = false;
	eyeRight.renderer.enabled = false;
}
}
