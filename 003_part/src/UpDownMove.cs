/*
 * Bobs an object up and down, by force on a non-kinematic rigidbody and otherwise by moving its
 * transform directly.
 */
using UnityEngine;

[System.Serializable]
public class UpDownMove : MonoBehaviour
	{
	private float tempovariation;


	// Use this for initialization
	void Start()
		{
		// A random value in [-1/6, 1/6) shifts the phase and adds a constant force bias of up to
		// about ±1.67.
		tempovariation = ( Random.value- 0.5f) /3;

		}
	
	// Update is called once per frame
	void Update ()
	    {
	    if(GetComponent<Rigidbody>() && !GetComponent<Rigidbody>().isKinematic)
	        {
            GetComponent<Rigidbody>().AddForce(Vector3.up * ( Mathf.Sin(Time.realtimeSinceStartup / 1 + tempovariation) / Mathf.PI * (-90) + tempovariation*10 ));	       
	        }
	    else
	        {
	        Vector3 position = transform.position;
	        // Scaling by unscaledDeltaTime·60 makes the step independent of frame rate; it is at
	        // most about 0.11 units per 1/60 s.
	        position.y = transform.position.y + ( Mathf.Sin(Time.realtimeSinceStartup/0.5f) / Mathf.PI * 0.25f + Mathf.Sin(Time.realtimeSinceStartup/0.7f) / Mathf.PI *0.1f ) * Time.unscaledDeltaTime * 60;
	        transform.position = position;
	        }
	    }
	}
