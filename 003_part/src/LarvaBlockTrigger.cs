using UnityEngine;

[System.Serializable]
public class LarvaBlockTrigger : MonoBehaviour {

	public BlockDirection blockDirection;
	
	public LarvaBlockTrigger()
	{
		blockDirection = BlockDirection.Right;
	}

	public virtual void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.Is("larva"))
		{
			print("LarvaIsHereNow");
			// Sends the direction enum value minus one, so the receiver gets a shifted number
			// rather than the enum itself.
			other.transform.parent.SendMessage("Block", blockDirection - 1, SendMessageOptions.DontRequireReceiver);
			print (other.transform.parent);
		}
	}

	public virtual void OnTriggerExit (Collider other)
	{
		if(other.gameObject.Is ("larva"))
			other.transform.parent.SendMessage("Unblock", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void Main ()
	{
	}
}
