/*
 * Holds a rigidbody fully frozen from enable until some Joint appears on it, then restores its
 * saved constraints and disables itself; enabling it again freezes the body anew.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class FreezeUntilJoint : MonoBehaviour
{
	protected RigidbodyConstraints originalConstraints;
	
	protected void OnEnable()
	{
		originalConstraints = rigidbody.constraints;
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;
	}
	
	protected void FixedUpdate()
	{
		if (GetComponent<Joint>() != null)
		{
			rigidbody.constraints = originalConstraints;
			enabled = false;
		}
	}
}
