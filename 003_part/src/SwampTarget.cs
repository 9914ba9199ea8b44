/*
 * Each frame, this object's x position is set to the player's x, and its y and z are left
 * unchanged.
 */
using UnityEngine;

[System.Serializable]
public class SwampTarget : MonoBehaviour {

	public GameObject player;
	
	public void  Start (){
	
	}
	
	public void  Update (){
		Vector3 position = transform.position;
		position.x = player.transform.position.x;
		transform.position = position;   
    }
}
