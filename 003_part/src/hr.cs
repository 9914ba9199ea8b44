/*
 * Holding x spawns a someFur object at this position at most once per reloadTime (0.5 s by
 * default).
 */
using UnityEngine;

[System.Serializable]
public class hr : MonoBehaviour
	{
	public GameObject someFur;
	public float reloadTime;
	private float lastShot;

	public hr()
		{
		reloadTime = 0.5f;
		// With lastShot = -1, the first press always passes.
		lastShot = -1;
		}


	// Update is called once per frame
	void Update ()
	    {
        if (Input.GetKey ("x"))
            {
            GetSomeFur();
            }
	    }
	
	public void GetSomeFur()
	    {
	    if(!(Time.time <= reloadTime + lastShot))
	        {
	   
	        Instantiate(someFur, transform.position + new Vector3(0,0,0), transform.rotation);
            lastShot = Time.time;
	        }
	    }
	}
