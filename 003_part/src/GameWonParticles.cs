/*
 * After particleDelay seconds the emitter starts. Each frame it sits at camera x minus 20 and
 * lowers emission by decreaseSpeed per second, so at 30 an emission of 90 reaches 0 in 3 seconds.
 */
using System.Collections;
using UnityEngine;

public class GameWonParticles : MonoBehaviour {
	public GameObject myCamera;
	public float particleDelay = 0;
	public float decreaseSpeed = 30;
	
	public IEnumerator Start () {
		yield return new WaitForSeconds (particleDelay);
		this.particleEmitter.emit=true;
	}
	
	public void Update () {
		Vector3 position = this.transform.position;
		position.x = myCamera.transform.position.x-20;
		this.transform.position = position;	
		this.particleEmitter.minEmission-=decreaseSpeed*Time.deltaTime;
		this.particleEmitter.maxEmission=this.particleEmitter.minEmission;
	}
}
