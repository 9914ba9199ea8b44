/*
 * Each physics step this collider is placed 0.4 units above the visual head, then raised to minY
 * in local space if it is lower. minY is never set in this class, so that floor is 0.
 */
using UnityEngine;

public class HeadCollider : MonoBehaviour {
	public GameObject visualHead;
	private float minY;
	
	public void Start() {
		
	}
	
	public void FixedUpdate() {
		float y = visualHead.transform.position.y+0.4f;
		Vector3 position = transform.position;
   		position.y = y;
		transform.position = position;
		if(transform.localPosition.y<minY)
		{
			float y2 = minY;
			Vector3 localPosition = transform.localPosition;
		    localPosition.y = y2;
			transform.localPosition = localPosition;
		}
	}
}
