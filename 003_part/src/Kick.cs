/*
 * Pushes any free rigidbody that hits this object from below upward by kickHeigh and sideways away
 * from this object by kickWeit.
 */
using UnityEngine;

[System.Serializable]
public class Kick : MonoBehaviour
	{
	public int jumpStrength;
    public int kickHeigh;
    public int kickWeit;

	public Kick()
		{
		jumpStrength = 90000;
		kickHeigh = 9000;
		kickWeit = 9000;
		}

	
	public virtual void OnCollisionEnter(Collision other)
	    {
        if (other.transform.position.y < transform.position.y)
            {
            // Kinematic bodies and objects with a HingeJoint are left alone; when both x positions
            // are equal, only the upward force is applied.
            if(other.rigidbody && !other.rigidbody.isKinematic && other.transform.hingeJoint == null)
                {
                other.rigidbody.AddForce(0, kickHeigh, 0);
                if (other.transform.position.x < transform.position.x)
                    {
                    other.rigidbody.AddForce(-kickWeit, 0, 0);
                    }  else if (other.transform.position.x > transform.position.x) {
                    other.rigidbody.AddForce(kickWeit, 0, 0);
                    }
                }
            }
	    }
	}
