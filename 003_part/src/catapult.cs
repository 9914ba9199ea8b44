/*
 * Drives a hinge-jointed arm: rotated 30° past its start angle, it fires by switching the joint
 * spring to strong settings; back within 1°, it returns to soft settings.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class catapult : MonoBehaviour
	{
	public int federpositionAus;
	public int federkraftAus;
	public int federdamperAus;

	public GameObject particles;
	public int federpositionAn;
	public int federkraftAn;
	public int federdamperAn;
	public bool ready;

	public catapult()
		{
		federkraftAus = 900;
		federkraftAn = 9000;
		ready = true;
		}

	public float startRotation;

	// Use this for initialization
	void Start()
		{
		startRotation = transform.localEulerAngles.z;
		}

	// Update is called once per frame
	void Update()
		{
            // Between +1° and +30°, the spring is left as it is.
            if (transform.localEulerAngles.z <= startRotation + 1)
                    {
                    Deaktivieren();
                    }
            else if (transform.localEulerAngles.z >= startRotation + 30)
			    StartCoroutine(Aktivieren());

		
        }
	
	public IEnumerator Aktivieren()
	    {
	    // ready stops launches from overlapping; Update starts this every frame past +30°, but
	    // only one run passes until ready is set again 2.3 s later.
	    if(ready)
	        {
	        ready = false;
		        yield return new WaitForSeconds(0.1f);
            // JointSpring is a struct, so each field change must be read, edited and assigned back
            // to take effect.
            JointSpring spring = hingeJoint.spring;
            spring.spring = federkraftAn;
            hingeJoint.spring = spring;
            spring = hingeJoint.spring;
		        spring.damper = federdamperAn;
		        hingeJoint.spring = spring;
		        spring = hingeJoint.spring;
		        spring.targetPosition = federpositionAn;
            hingeJoint.spring = spring;
            yield return new WaitForSeconds(0.2f);

		   if(particles != null)
		        Instantiate(particles,transform.position+ new Vector3(-5,-2,0),transform.rotation);


		  yield return new WaitForSeconds (2);
		  ready = true;

		    }
	    }
	
	
	public void Deaktivieren()
	    {
        JointSpring spring = hingeJoint.spring;
        spring.spring = federkraftAus;
        hingeJoint.spring = spring;
        spring = hingeJoint.spring;
		        spring.damper = federdamperAus;
		        hingeJoint.spring = spring;
		        spring = hingeJoint.spring;
		        spring.targetPosition = federpositionAus;
            hingeJoint.spring = spring;

		}
	}
