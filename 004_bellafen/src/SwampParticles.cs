/*
 * Pulls legacy emitter particles toward a target each frame and fades the emission rate to zero
 * after start. Update edits the particle array and writes it back, while FadeOut, started once
 * from Start, lowers the emission range over spawnTime seconds.
 */
using UnityEngine;

using System.Collections;



public class SwampParticles : MonoBehaviour {



	public Transform target;

	public float force;

	public float upForce;

	

	// Update is called once per frame

	void Update () {

		Particle[] ps = GetComponent<ParticleEmitter> ().particles;

		

		for (int i = 0; i < ps.Length; i++) {

			// Only horizontal distance decides: particles more than one unit away get pulled,
			// nearer ones rise.
			if (Mathf.Abs((target.position - ps[i].position).x) > 1)

				ps[i].velocity += Time.deltaTime * (target.position - ps[i].position) * force;

			else

				ps[i].velocity += Time.deltaTime * Vector3.up * upForce;

		}

		

		// Assigning the array back applies the edited velocities.
		GetComponent<ParticleEmitter> ().particles = ps;

	}



	public float spawnTime = .3f;



	void Start() {

		StartCoroutine (FadeOut ());

	}



	IEnumerator FadeOut() {

		float startParticles = GetComponent<ParticleEmitter> ().maxEmission;

		float lerp = 0;



		while (lerp < 1) {

			// With spawnTime 0.3, lerp reaches 1 after about 0.3 seconds.
			lerp += Time.deltaTime / spawnTime;



			// Mathf.Lerp clamps lerp, so overshooting 1 still gives 0.
			float l = Mathf.Lerp (startParticles, 0, lerp);

			GetComponent<ParticleEmitter> ().minEmission = l;

			GetComponent<ParticleEmitter> ().maxEmission = l;



			yield return 0;

		}

	}

}
