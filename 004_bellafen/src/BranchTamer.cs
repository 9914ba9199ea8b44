/*
 * Keeps a tree's branch rigidbodies calm while asleep and shakes them when woken, using the wake
 * and sleep callbacks of its distance-activated base class. Start collects the child bodies whose
 * names begin with Branch. OnWakeUp lowers their angular drag and kicks a target body, and OnSleep
 * raises the drag again.
 */
using UnityEngine;
using System.Linq;

public class BranchTamer : DistanceActivatedMonoBehaviour 
{
	public float wakeUpForceMin = 2f;
	public float wakeUpForceMax = 5f;
	
	public Rigidbody wakeUpTarget;
	
	public float sleepAngularDrag = 50f;

	protected Rigidbody Target
	{
		get
		{
			return wakeUpTarget != null ? wakeUpTarget : rigidbody;
		}
	}
	
	protected Rigidbody[] branchRigidbodies;
	protected float awakeAngularDrag;
	protected float massFactor = 2f;

	protected override void Start()
	{
		awakeAngularDrag = 10f;
		// GetComponentsInChildren includes this object itself, so its own body is collected too if
		// its name starts with Branch.
		branchRigidbodies = GetComponentsInChildren<Rigidbody>().Where(rb => rb.name.StartsWith("Branch")).ToArray();
		
		// Beef the branches up
		if (massFactor != 1f)
		{
			foreach (Rigidbody branchRigidbody in branchRigidbodies)
			{
				// Mass and hinge spring are scaled by the same factor, so the spring's stiffness
				// relative to the branch stays the same. The spring struct is copied, changed and
				// written back because it is a value type.
				branchRigidbody.mass *= massFactor;
				
				HingeJoint hinge = branchRigidbody.GetComponent<HingeJoint>();
				if (hinge != null)
				{
					JointSpring spring = hinge.spring;
					spring.spring *= massFactor;
					
					hinge.spring = spring;
				}
			}
		}
		
		base.Start();
	}

	protected override void OnWakeUp()
	{
		foreach (Rigidbody branchRigidbody in branchRigidbodies)
		{
			// So whatever happens to the branches, they will stop moving eventually.
			branchRigidbody.angularDrag = awakeAngularDrag;
		}
		
		if (Target != null) 
		{
			// The force lies between 2 and 5 by default with a random sign, so the impulse pushes
			// the target either down or up.
			float force = Random.Range(wakeUpForceMin, wakeUpForceMax) * MathExtensions.RandomSign;
			Target.AddForce(Vector3.down * force, ForceMode.Impulse);
		}
	}
	
	protected override void OnSleep()
	{
		// Calm the branches down
		foreach (Rigidbody branchRigidbody in branchRigidbodies)
		{
			branchRigidbody.angularDrag = sleepAngularDrag;
		}
	}
}
