using UnityEngine;

[System.Serializable]
public class rotate : MonoBehaviour
	{
	public int drehtempo;

	public rotate()
		{
		drehtempo = 22;
		}


	// Update is called once per frame
	void Update()
		{
			// Turns drehtempo degrees per second around z, the same at any frame rate.
			transform.Rotate (0,0,drehtempo*Time.deltaTime);
		}
	}
