using UnityEngine;

public class NewBehaviourScript : MonoBehaviour {
    public GameObject myPlayer;

	// Update is called once per frame
	void Update () {
        // Follows the player's x only, keeping its own y and z.
        transform.position = new Vector3(myPlayer.transform.position.x, transform.position.y, transform.position.z);
	}
}
