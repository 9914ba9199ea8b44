/*
 * Spring-loaded hinge arm whose launch strength depends on how far it was pulled: while pulled
 * back it picks a spring force by angle band, and half a second after passing +10° it applies that
 * force.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class catapult1 : MonoBehaviour
	{

	public bool federBeiAus;
    public int federpositionAus;
    public int federkraftAus;
    public int federdamperAus;
    public bool federBeiAn;
    public int federpositionAn;
    public int federkraftAn;
    public int federdamperAn;

	public catapult1()
		{
		federkraftAus = 900;
		federkraftAn =9000;
		}
	public float startRotation;
	public bool activated;

	// Use this for initialization
	void Start()
		{
         // Overrides the constructor's 9000, so the force stays 0 until the angle reaches a band.
         federkraftAn =0;
		startRotation = transform.localEulerAngles.z;
		}

	// Update is called once per frame
	void Update()
		{
            if (transform.localEulerAngles.z <= startRotation + 1)
                    {
                    Deaktivieren();
                    }
            else if (transform.localEulerAngles.z >= startRotation + 10)
			    StartCoroutine(Aktivieren());
            // Bands are checked from the top, so +22° gives 8000 and +30° or more gives 12000;
            // once activated, the chosen value stays frozen until Deaktivieren.
            if(!activated)
                if (transform.localEulerAngles.z >= startRotation + 30)
                    federkraftAn = 12000;
                else if (transform.localEulerAngles.z >= startRotation + 25)
                    federkraftAn = 10000;
                else if (transform.localEulerAngles.z >= startRotation + 20)
                    federkraftAn = 8000;
                else if (transform.localEulerAngles.z >= startRotation + 15)
                    federkraftAn = 6000;
                else if (transform.localEulerAngles.z >= startRotation + 10)
                    federkraftAn = 4000;
        }
	
	public IEnumerator Aktivieren()
	    {
	        // A new coroutine starts each frame past +10°; each reads federkraftAn when its 0.5 s
	        // wait ends.
	        yield return new WaitForSeconds(0.5f);
            activated = true;
		    JointSpring spring = hingeJoint.spring;
            spring.spring = federkraftAn;
            hingeJoint.spring = spring;
		    spring = hingeJoint.spring;
		        spring.damper = federdamperAn;
		        hingeJoint.spring = spring;
	    }
	
	public void Deaktivieren()
	    {
        // Unlike catapult, this leaves the target position unchanged.
        federkraftAn = 0;
	    activated = false;
        JointSpring spring = hingeJoint.spring;
        spring.spring = federkraftAus;
       hingeJoint.spring = spring;
	   spring = hingeJoint.spring;
		spring.damper = federdamperAus;
		hingeJoint.spring = spring;
		}
	}
