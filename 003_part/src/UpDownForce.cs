/*
 * Each frame, pushes the rigidbody with two vertical cosine waves of period 2π·snakespeed1 and
 * 2π·snakespeed2, plus a horizontal wave at half the amplitude and half the frequency of the
 * first, and a small constant z torque.
 */
using UnityEngine;

[System.Serializable]
public class UpDownForce : MonoBehaviour
	{
	void Update ()
	    {
     
      GetComponent<Rigidbody>().AddForce(Vector3.up * snakemovement* Mathf.Cos(Time.realtimeSinceStartup/snakespeed1)/Mathf.PI * Time.deltaTime);
	    GetComponent<Rigidbody>().AddForce(Vector3.up * snakemovement* Mathf.Cos(Time.realtimeSinceStartup/snakespeed2)/Mathf.PI * Time.deltaTime);
	   GetComponent<Rigidbody>().AddForce(Vector3.right * snakemovement /2* Mathf.Cos(Time.realtimeSinceStartup/snakespeed1/2)/Mathf.PI * Time.deltaTime);
	    GetComponent<Rigidbody>().AddTorque(0,0,0.03f);
	    }
    public float snakemovement;
    public float snakespeed1;
    public float snakespeed2;
	}
