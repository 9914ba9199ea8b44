/*
 * Plays an earthquake each time the component is enabled, timed by the intensity curve. The length
 * is the time of the curve's last key. It fires EARTHQUAKE_START, then each frame can fade in a
 * renderer, release debris bodies, set particle emission, push rigidbodies, set motion blur and
 * offset the main camera. Each of these is scaled by the curve at the elapsed time. Joints in
 * jointsToDestroy are weakened at the start and destroyed halfway through.
 */
using UnityEngine;
using System.Collections;


public class ShakeCamera : MonoBehaviour {
	
	public float speed = 50;
	public float intensityMultiplier = 0.1f;
	public float blurMultiplier = 3f;
    public UnityEngine.Rigidbody[] debris; //Specify which rigidbodies should the shake take place for
	public ParticleEmitter[] debrisParticle;
    public AnimationCurve intensity = new AnimationCurve(
            new Keyframe(0, 0),//Starting intensity (in this case it's no intensity)
            new Keyframe(0.5f, 1), //Maximum intensity
            new Keyframe(1, 0)); //Intensity falling down to 0 (no shake)
	public bool shakeCamera = true;
	public bool motionBlur = true;
	public bool shakeAllRigidbodies = true;
	public Joint[] jointsToDestroy;
	public GameObject activateOnEnable;
	public Renderer fadeInOnEnable;
	
	void OnEnable() {
		GlobalEvents.Bus.Fire("EARTHQUAKE_START", this, System.EventArgs.Empty);
		StartCoroutine(Shake());
        if (jointsToDestroy != null && jointsToDestroy.Length > 0)
        {
            StartCoroutine(DelayedJointDestroy());
        }
    }
	
	IEnumerator DelayedJointDestroy() {
		foreach(Joint j in jointsToDestroy){
			// Every entry must be a HingeJoint, because the cast throws for any other joint type.
			var hJoint = (HingeJoint)j;
			var s=hJoint.spring;
			// The spring struct is a copy, so it is edited and then written back.
			s.spring/=10;//Decrease the spring and etc. to simulate a brittle joint falling
			s.damper/=10;			
			hJoint.spring=s;
		}
		float shakeTime = intensity.keys[intensity.keys.Length - 1].time;
		// The joints break at half the shake length, which is the curve's peak with the default
		// keys.
		yield return new WaitForSeconds(shakeTime/2);
		foreach(Joint j in jointsToDestroy){
			Destroy(j);//Destroy all joints.
		}
		yield break;
	}
	
	IEnumerator Shake () {
		float t = 0;
		float shakeTime = intensity.keys[intensity.keys.Length - 1].time;
		CameraMotionBlur blur=null;
		if(motionBlur){
			blur=Camera.main.GetComponent<CameraMotionBlur>();
			blur.enabled=true;
		}
		Rigidbody[] allRigidbodys=null;
        if (shakeAllRigidbodies)
            allRigidbodys = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
		
		if(activateOnEnable!=null){
			activateOnEnable.SetActive(true);
		}
		var targetAlpha = 0f;
		if(fadeInOnEnable != null){
			// The renderer's current tint alpha is the fade target, and the first frame resets it
			// to zero.
			targetAlpha= fadeInOnEnable.material.GetColor("_TintColor").a;
		}

        while (t < shakeTime)
        {
			if(fadeInOnEnable != null){
				float lerp = t/shakeTime;
				Color col= fadeInOnEnable.material.GetColor("_TintColor");
				col.a=Mathf.Lerp(0,targetAlpha,lerp);
				fadeInOnEnable.material.SetColor("_TintColor",col);
			}
            
			if(debris!=null && debris.Length>0){
	            // Debris are released in array order over the first half of the shake. For
	            // example, with 4 bodies and a 1-second shake, t = 0.3 gives floor(0.6 × 4) = 2
	            // released.
	            for (int i = 0; i < Mathf.FloorToInt(Mathf.Clamp01(t/shakeTime*2) * debris.Length); i++)
	            {
	                debris[i].isKinematic = false;

	                if (debris[i].IsSleeping())
	                {
	                    debris[i].WakeUp();
	                }
	            }
			}
			
			if(debrisParticle!=null && debrisParticle.Length>0){
				foreach(ParticleEmitter p in debrisParticle){
					// Emission starts once intensity is above 0.3. An intensity of 0.5 gives (0.5
					// - 0.3) × 6 = 1.2.
					p.maxEmission=Mathf.Clamp01(intensity.Evaluate(t) - 0.3f)*6;
					p.minEmission=Mathf.Clamp01(intensity.Evaluate(t) - 0.3f)*6;
				}
			}

            //random vector to shake the rigidbodies in, same shake for all
            Vector2 forceVector = SmoothRandom.GetVector2(speed);

            if (shakeAllRigidbodies)
            {
                foreach (Rigidbody r in allRigidbodys)
                {
                    if (!r || r.isKinematic || !r.gameObject.activeInHierarchy)
                        continue;

                    // All bodies get the same force this frame, scaled by 800 and the curve.
                    r.AddForce(-forceVector * 800 * intensity.Evaluate(t));
                }
            }
			if(motionBlur){
				// Blur appears only above 0.8 intensity. At the default peak of 1 it is (0.2) × 3
				// = 0.6.
				blur.velocityScale = Mathf.Max((intensity.Evaluate(t) - 0.8f) * blurMultiplier,0);
			}
			
			if(shakeCamera){
            	Camera.main.transform.localPosition = forceVector * intensity.Evaluate(t) * intensityMultiplier;
			}
            t = t + Time.deltaTime;

            yield return 0;
        }
		if(motionBlur){
			blur.enabled=false;
		}
    }
}
