/*
 * Randomizes each drift setting at Start. Once the player enters its trigger, moves the firefly
 * right and up each frame with a sine wobble on both axes.
 */
using UnityEngine;

[System.Serializable]
public class Firefly : MonoBehaviour {

	public float leftRightVelocity = 2;
	public float leftRightDistance = 2;
	public float upDownVelocity = 3;
	public float upDownDistance = 3;

	public float rightSpeed = 2;
	public float upSpeed = 10;

	private bool fleeing;
	private float offsetX;
	private float offsetY;
	
	public  void Start (){
		// Each value is scaled on its own by a factor from 0.8 to 1.2.
		leftRightVelocity *=  Random.Range(0.8f,1.2f);
		leftRightDistance *=  Random.Range(0.8f,1.2f);
		upDownVelocity *=  Random.Range(0.8f,1.2f);
		upDownDistance *=  Random.Range(0.8f,1.2f);
		rightSpeed *= Random.Range(0.8f,1.2f);
		upSpeed *= Random.Range(0.8f,1.2f);
	}

	public  void Update (){
		if(!fleeing) return;
		// Period is 4*distance/velocity; with distance 2 and velocity 2, one swing takes 4 seconds
		// with amplitude 2.
		offsetX = Mathf.Sin(Time.time * Mathf.PI / (2*leftRightDistance/leftRightVelocity)) * leftRightDistance;
		// offsetY already includes upSpeed, so the step on the y axis adds it twice.
		offsetY = Mathf.Sin(Time.time * Mathf.PI / (2*upDownDistance/upDownVelocity)) * upDownDistance + upSpeed;
		Vector3 positionX = transform.position;
		positionX.x = transform.position.x + (rightSpeed + offsetX)*Time.deltaTime;
		transform.position = positionX;
		Vector3 positionY = transform.position;
		positionY.y = transform.position.y + (upSpeed + offsetY)*Time.deltaTime;
		transform.position = positionY;
		// Lifts slow by 5 units per second until upSpeed is no longer above 3.
		if(upSpeed > 3) upSpeed -= 5 * Time.deltaTime;
	}
	
	public  void OnTriggerEnter ( Collider other ){
		if(Relations.Is(other.gameObject, "player"))fleeing = true;
	}
	
	public  void Main (){
	}
}
