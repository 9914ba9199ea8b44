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
			// Sends the direction as -1, 0 or 1 (Left, None, Right), the float that Block compares
			// with the crawl direction.
			other.transform.parent.SendMessage("Block", (float)(blockDirection - 1), SendMessageOptions.DontRequireReceiver);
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
