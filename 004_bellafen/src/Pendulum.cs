/*
 * Builds a breakable rope from its child rigidbodies, optionally with a weight hanging from it,
 * and lets any segment be cut or burned. Start orders the bodies by name and trims the chain at
 * the first joint whose connected body is inactive. It then rejoins the chain to the anchor and
 * hinges the first element to the weight. A cut runs as a coroutine: it takes everything before
 * the cut element out of the list, loosens the part still hanging and releases the weight after
 * one physics step. It destroys the fallen pieces later. Wake and sleep from the base class swap
 * drag values and give a random push, and FixedUpdate pulls the rope down while awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Pendulum : DistanceActivatedMonoBehaviour
{
	public GameObject anchor;

	public GameObject burnParticles;

	public GameObject cutParticles;

	public GameObject weightObject;

	public Transform weightJointAnchor;

	public float weightCutForceDown;

	/// <summary>
	/// Negative values for onCutMass, onCutDrag and onCutAngularDrag leave the weight's own value
	/// unchanged on release, so the default -1 keeps its drag.
	/// </summary>
	public float onCutMass = 5f;

	public float onCutDrag = -1f;

	public float onCutAngularDrag = 0.3f;

	public string onCutIdentity;

	public float wakeUpForceMin;

	public float wakeUpForceMax = 15f;

	private float sleepDrag = 1f;

	private float sleepAngularDrag = 1f;

	private Vector3 constantForceWhileAwake = new Vector3(0f, -1f, 0f);

	/// <summary>
	/// Restored on wake-up; captured in Start from elements[0] and from the weight.
	/// </summary>
	private float awakeDrag;

	private float awakeAngularDrag;

	private float weightAwakeDrag;

	private float weightAwakeAngularDrag;

	private float splitForceUp = 2f;

	private float splitForceUpSide = 0.3f;

	private float splitTorqueDown = 0.6f;

	private float splitForceDown = 10f;

	private float splitForceDownSide = 0.3f;

	/// <summary>
	/// A new cut or burn starts only more than cutMinInterval after the last accepted one: after a
	/// cut at 5.0 s, the next is accepted after 5.3 s.
	/// </summary>
	private float lastCut;

	private float cutMinInterval = 0.3f;

	/// <summary>
	/// Non-kinematic rope bodies in name order, with the weight hinged to index 0. Destroyed bodies
	/// linger as Unity null entries, which is why every loop skips nulls.
	/// </summary>
	private List<Rigidbody> elements;

	private RopeSplineRenderer ropeSpline;

	/// <summary>
	/// With no argument, DestroyElement picks the last element of the list.
	/// </summary>
	public void Activate()
	{
		OnCut();
	}

	public void OnBurn()
	{
		if (UnityEngine.Time.time - lastCut > cutMinInterval)
		{
			StartCoroutine(DestroyElement(null, burn: true));
		}
	}

	public void OnBurn(GameObject ropeElement)
	{
		if (UnityEngine.Time.time - lastCut > cutMinInterval)
		{
			StartCoroutine(DestroyElement(ropeElement, burn: true));
		}
	}

	public void OnCut(GameObject ropeElement = null)
	{
		if (UnityEngine.Time.time - lastCut > cutMinInterval)
		{
			StartCoroutine(DestroyElement(ropeElement, burn: false));
		}
	}

	protected override void Start()
	{
		ropeSpline = GetComponentInChildren<RopeSplineRenderer>();
		elements = new List<Rigidbody>();
		Rigidbody[] array = GetComponentsInChildren<Rigidbody>(includeInactive: true);
		// Name order is taken as chain order: the cut loop assumes elements[i + 1] is the
		// neighbour of elements[i].
		Array.Sort(array, (Rigidbody x, Rigidbody y) => x.name.CompareTo(y.name));
		bool flag = false;
		Rigidbody[] array2 = array;
		foreach (Rigidbody rigidbody in array2)
		{
			// Once the rope end has been found, every later body in name order is destroyed.
			if (flag)
			{
				UnityEngine.Object.Destroy(rigidbody.gameObject);
				continue;
			}
			if (!rigidbody.gameObject.Is("Rope"))
			{
				continue;
			}
			if (rigidbody.isKinematic)
			{
				continue;
			}
			elements.Add(rigidbody);
			ConfigurableJoint component = rigidbody.GetComponent<ConfigurableJoint>();
			// An inactive connected body marks the rope end. It is destroyed, the angular drive is
			// emptied, and the element is rejoined to the anchor, which first moves onto the
			// joint's anchor point in world space.
			if (component.connectedBody != null && !component.connectedBody.gameObject.activeInHierarchy)
			{
				flag = true;
				UnityEngine.Object.Destroy(component.connectedBody.gameObject);
				component.angularYZDrive = default(JointDrive);
				if (anchor != null)
				{
					anchor.transform.position = rigidbody.transform.TransformPoint(component.anchor);
					component.connectedBody = anchor.rigidbody;
				}
			}
			// 100 solver iterations with a weight, 25 without.
			rigidbody.solverIterationCount = ((!(weightObject != null)) ? 25 : 100);
		}
		if (weightObject != null)
		{
			// The hinge turns about the z axis. weightJointAnchor, if set, gives its point
			// converted into elements[0]'s local space.
			HingeJoint hingeJoint = elements[0].gameObject.AddComponent<HingeJoint>();
			hingeJoint.connectedBody = weightObject.rigidbody;
			hingeJoint.axis = Vector3.forward;
			if (weightJointAnchor != null)
			{
				hingeJoint.anchor = elements[0].transform.InverseTransformPoint(weightJointAnchor.position);
			}
		}
		else
		{
			EnableRopeOnlyPhysics(elements[0]);
		}
		// Read after the branch above, so without a weight these are the 0.2 drag and 0 angular
		// drag that EnableRopeOnlyPhysics just set.
		awakeDrag = elements[0].drag;
		awakeAngularDrag = elements[0].angularDrag;
		if (weightObject != null)
		{
			weightAwakeDrag = weightObject.rigidbody.drag;
			weightAwakeAngularDrag = weightObject.rigidbody.angularDrag;
		}
		base.Start();
	}

	private IEnumerator DestroyElement(GameObject destroyedRopeElement, bool burn)
	{
		if (destroyedRopeElement == null && elements.Count > 0 && elements[elements.Count - 1] != null)
		{
			destroyedRopeElement = elements[elements.Count - 1].gameObject;
		}
		// A target not in elements, such as a piece already cut away, ends the coroutine before
		// lastCut changes, so it does not block the next cut.
		if (!elements.Any((Rigidbody rb) => rb != null && rb.gameObject == destroyedRopeElement))
		{
			yield break;
		}
		lastCut = UnityEngine.Time.time;
		Renderer[] componentsInChildren = destroyedRopeElement.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in componentsInChildren)
		{
			renderer.enabled = false;
		}
		if (cutParticles != null)
		{
			cutParticles.InstantiateAt(destroyedRopeElement.transform);
		}
		if (burn && burnParticles != null)
		{
			burnParticles.InstantiateAt(destroyedRopeElement.transform);
		}
		ConfigurableJoint joint = destroyedRopeElement.GetComponent<ConfigurableJoint>();
		// The cut element's connected body gets an impulse away from the cut. From it up to the
		// first kinematic body, the chain gets the loose rope settings.
		Rigidbody connectedBody = joint.connectedBody;
		if (connectedBody != null)
		{
			Vector3 direction = (connectedBody.transform.position - destroyedRopeElement.transform.position).normalized;
			connectedBody.AddForce(direction * splitForceUp, ForceMode.Impulse);
			EnableRopeOnlyPhysics(connectedBody);
		}
		List<Rigidbody> falling = new List<Rigidbody>();
		int removeCount = 0;
		// Walks from index 0 up to the cut element, which itself stays listed until it is
		// destroyed. Each rope element before it moves to falling, and i-- keeps the index on the
		// next entry after RemoveAt.
		for (int i = 0; i < elements.Count; i++)
		{
			if (!(elements[i] == null))
			{
				if (elements[i] == destroyedRopeElement.rigidbody)
				{
					break;
				}
				if (!elements[i].gameObject.Is("Rope"))
				{
					continue;
				}
				ConfigurableJoint elementJoint = elements[i].GetComponent<ConfigurableJoint>();
				// The element next to the cut loses its joint, freeing the lower section, and gets
				// a spin signed by MathExtensions.RandomSign plus a downward kick.
				if (elements[i + 1] == destroyedRopeElement.rigidbody)
				{
					UnityEngine.Object.Destroy(elementJoint);
					elements[i].AddTorque(Vector3.forward * splitTorqueDown * (float)MathExtensions.RandomSign, ForceMode.Impulse);
					elements[i].AddForce(Vector3.down * splitForceDown, ForceMode.Impulse);
				}
				else if (elementJoint != null)
				{
					JointDrive tempDrive = elementJoint.angularYZDrive;
					tempDrive.positionSpring = 0f;
					tempDrive.positionDamper = 0f;
					elementJoint.angularYZDrive = tempDrive;
					// The sine has a period of ten removed elements. For example, removeCount 0
					// gives 0, and removeCount 2 gives 0.3 * sin(0.4π) ≈ 0.285, times a random 0
					// to 2.
					float value = splitForceDownSide * Mathf.Sin((float)removeCount / 10f * (float)Math.PI * 2f) * UnityEngine.Random.Range(0f, 2f);
					elements[i].AddForce(Vector3.right * value, ForceMode.Impulse);
				}
				falling.Add(elements[i]);
				elements.RemoveAt(i--);
				removeCount++;
			}
		}
		UnityEngine.Object.Destroy(destroyedRopeElement);
		yield return new WaitForFixedUpdate();
		if (weightObject != null)
		{
			GameObject weight = weightObject;
			// Clearing the field makes later cuts, OnWakeUp and OnSleep ignore the weight, while
			// the local copy keeps it for this coroutine.
			weightObject = null;
			if (onCutMass >= 0f)
			{
				weight.rigidbody.mass = onCutMass;
			}
			if (onCutDrag >= 0f)
			{
				weight.rigidbody.drag = onCutDrag;
			}
			if (onCutAngularDrag >= 0f)
			{
				weight.rigidbody.angularDrag = onCutAngularDrag;
			}
			if (weightCutForceDown != 0f)
			{
				weight.rigidbody.AddForce(Vector3.down * weightCutForceDown, ForceMode.VelocityChange);
			}
			if (!string.IsNullOrEmpty(onCutIdentity))
			{
				Identity identity = weight.GetComponent<Identity>();
				if (identity != null)
				{
					identity.Id = onCutIdentity;
				}
			}
			yield return new WaitForFixedUpdate();
			// Waits while the weight still falls faster than 1 unit per second, then 0.2 s more,
			// before removing the hinge from the first fallen element. If the cut was at
			// elements[0], falling is empty.
			while (weight.rigidbody.velocity.y < -1f)
			{
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds(0.2f);
			if (falling.Count > 0)
			{
				UnityEngine.Object.Destroy(falling[0].GetComponent<HingeJoint>());
			}
		}
		// With a weight, the 10 s run from that hinge removal; without one, from the first physics
		// step after the cut.
		yield return new WaitForSeconds(10f);
		foreach (Rigidbody part in falling)
		{
			UnityEngine.Object.Destroy(part.gameObject);
		}
	}

	/// <summary>
	/// Follows connectedBody from startElement until a null or kinematic body. Each link is made
	/// light and free to slide along y, with mass half its local y scale, so a scale of 2 gives 1.
	/// </summary>
	private void EnableRopeOnlyPhysics(Rigidbody startElement)
	{
		int num = 0;
		Rigidbody rigidbody = startElement;
		while (rigidbody != null && !rigidbody.isKinematic)
		{
			rigidbody.mass = 0.5f * rigidbody.transform.localScale.y;
			rigidbody.drag = 0.2f;
			rigidbody.angularDrag = 0f;
			rigidbody.GetComponent<ConfigurableJoint>().yMotion = ConfigurableJointMotion.Free;
			// From the second link on, two independent coin flips may push it right, left, both
			// (cancelling) or not at all.
			if (num > 0 && UnityEngine.Random.Range(0, 2) % 2 == 0)
			{
				rigidbody.AddForce(Vector3.right * splitForceUpSide, ForceMode.Impulse);
			}
			if (num > 0 && UnityEngine.Random.Range(0, 2) % 2 == 0)
			{
				rigidbody.AddForce(Vector3.left * splitForceUpSide, ForceMode.Impulse);
			}
			rigidbody = rigidbody.GetComponent<ConfigurableJoint>().connectedBody;
			num++;
		}
	}

	private void FixedUpdate()
	{
		// Adds constantForceWhileAwake, (0, -1, 0), every physics step to each live non-kinematic
		// element.
		if (base.IsAwake)
		{
			foreach (Rigidbody element in elements)
			{
				if (!(element == null) && !element.isKinematic)
				{
					element.AddForce(constantForceWhileAwake);
				}
			}
		}
	}

	protected override void OnWakeUp()
	{
		if (ropeSpline != null)
		{
			ropeSpline.enabled = true;
		}
		foreach (Rigidbody element in elements)
		{
			if (!(element == null))
			{
				element.drag = awakeDrag;
				element.angularDrag = awakeAngularDrag;
			}
		}
		if (weightObject != null)
		{
			weightObject.rigidbody.drag = weightAwakeDrag;
			weightObject.rigidbody.angularDrag = weightAwakeAngularDrag;
		}
		// The sideways impulse goes to the weight or, without one, to the first surviving element.
		float f = UnityEngine.Random.Range(wakeUpForceMin, wakeUpForceMax) * (float)MathExtensions.RandomSign;
		Rigidbody rigidbody = ((!(weightObject != null)) ? elements.FirstOrDefault((Rigidbody e) => e != null) : weightObject.rigidbody);
		if (rigidbody != null)
		{
			rigidbody.AddForce(Vector3.right * f, ForceMode.Impulse);
		}
	}

	protected override void OnSleep()
	{
		// Sleeping hides the rope spline and sets drag and angular drag to 1 on the rope and on
		// any weight still attached.
		if (ropeSpline != null)
		{
			ropeSpline.enabled = false;
		}
		foreach (Rigidbody element in elements)
		{
			if (!(element == null))
			{
				element.drag = sleepDrag;
				element.angularDrag = sleepAngularDrag;
			}
		}
		if (weightObject != null)
		{
			weightObject.rigidbody.drag = sleepDrag;
			weightObject.rigidbody.angularDrag = sleepAngularDrag;
		}
	}
}
