/*
 * Wobbles the head in LateUpdate, with each axis driven by the product of two sines and no stored
 * state.
 */
using UnityEngine;

[System.Serializable]
public class headcontrollersimple : MonoBehaviour {
	
	public GameObject head;
	
	public void  Start (){	}
    
    public void  Update () {    }
	
	public void  LateUpdate () {
		
		// A slow sine scales a faster one, so the swing fades in and out and peaks at 50/π, about
		// 16 degrees.
		float kontrollx=Mathf.Sin(Time.realtimeSinceStartup/0.7f)/Mathf.PI*(Mathf.Sin(Time.realtimeSinceStartup*0.3f)*50);
		float kontrolly=Mathf.Sin(Time.realtimeSinceStartup/2.1f)/Mathf.PI*(Mathf.Sin(Time.realtimeSinceStartup*0.4f)*50);
		float kontrollz=Mathf.Sin(Time.realtimeSinceStartup/0.9f)/Mathf.PI*(Mathf.Sin(Time.realtimeSinceStartup*0.5f)*50);
		head.transform.localRotation = Quaternion.Euler(kontrollx,kontrolly,kontrollz);
	
	}
}
