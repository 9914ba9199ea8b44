using UnityEngine;

public class Distractor : MonoBehaviour {

	void OnTriggerStay(Collider c)
	{
		// Every physics step while inside, the other collider is told which object distracts it.
		c.SendMessage("OnDistractorEnter", this.collider.PhysicsRoot(), SendMessageOptions.DontRequireReceiver);
	}
}
