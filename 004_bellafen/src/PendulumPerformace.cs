/*
 * Sets up a rope pendulum from its child rigidbodies and splits it where a segment is burned or
 * cut. Start orders the bodies by name, trims the chain at the first joint with an inactive
 * connected body, rejoins it to the anchor and hinges the first rope element to the weight.
 * DestroyElement hides the cut segment, pushes the rope on both sides apart and frees the weight
 * after 0.6 s. Both incoming messages share its 0.3 s throttle through lastCut.
 */
using UnityEngine;
using System.Collections;

public class PendulumPerformace : MonoBehaviour {

public bool useAnchorTargetPosition = false;

public GameObject anchor;
public GameObject anchorTargetPosition;
public GameObject particlePrefab;
public GameObject weightObject;
public Transform weightJointAnchor;

public bool changeWeightParametersOnCut = false;

/// <summary>
/// Every child rigidbody in name order, including the weight and kinematic ends. The array is never
/// shrunk, so destroyed entries stay as Unity null values.
/// </summary>
Rigidbody[] elements;

float splitForceUp = 100.0f;
float splitForceUpSide = 30.0f;
float splitTorqueDown = 30.0f;
float splitForceDown = 10.0f;
float splitForceDownSide = 0.0f;

Rigidbody firstRopeElement;

float lastCut = 0.0f;

void Start () {
    elements = GetComponentsInChildren<Rigidbody>(true);
    System.Array.Sort(elements, (x,y) => x.name.CompareTo(y.name));
    
    // Set when the rope end is found; every later body in name order is then destroyed.
    bool clearEverythingButFist = false;
    foreach (Rigidbody b in elements) {
      if (clearEverythingButFist) {
        Destroy(b.gameObject);
      }
      else {
        if (b.gameObject == weightObject) {
          continue;
        }
        if (b.isKinematic) {
          // this is actually end of rope - anchor is the next rigidbody
          continue;
        }
        // The first non-kinematic body that is not the weight, found before the rope end; it later
        // gets the hinge to the weight.
        if (!firstRopeElement) {
          firstRopeElement = b;
        }
        Joint j = b.GetComponent<Joint>();
        // An inactive connected body marks the rope end. The drive becomes one with mode None, the
        // body is destroyed, and the joint is rejoined to the anchor, which moves onto the joint's
        // world anchor point.
        if (j.connectedBody != null && !j.connectedBody.gameObject.activeInHierarchy) {
          JointDrive jd = new JointDrive();
          jd.mode = JointDriveMode.None;
          b.GetComponent<ConfigurableJoint>().angularYZDrive = jd;
          
          clearEverythingButFist = true;
          Destroy(j.connectedBody.gameObject);
          j.connectedBody = null;
          
          if (anchor) {
            anchor.transform.position = b.transform.TransformPoint(j.anchor);
            b.GetComponent<ConfigurableJoint>().connectedBody = anchor.rigidbody;
          }
        }
      }
    }
    // When both are set, the target object is destroyed, but it moves the anchor only if
    // useAnchorTargetPosition is true.
    if (anchor && anchorTargetPosition) {
      if (useAnchorTargetPosition) {
        anchor.transform.position = anchorTargetPosition.transform.position;
      }
      Destroy(anchorTargetPosition);
    }
    if (weightObject) {
      HingeJoint hj = firstRopeElement.gameObject.AddComponent<HingeJoint>();
      hj.connectedBody = weightObject.rigidbody;
      hj.axis = Vector3.forward;
      if (weightJointAnchor) {
        hj.anchor = firstRopeElement.transform.InverseTransformPoint(weightJointAnchor.position);
      }
    }
    else {
      EnableRopeOnlyPhysics(elements[0]);
    }
	}

  void OnFenlightBurn(GameObject ropeElement) {
    if (Time.time - lastCut > 0.3f) {
      StartCoroutine(DestroyElement(ropeElement));
    }
  }

  void OnCut(GameObject ropeElement) {
    if (Time.time - lastCut > 0.3f) {
      StartCoroutine(DestroyElement(ropeElement));
    }
  }

  IEnumerator DestroyElement(GameObject destroyedRopeElement) {      
    // Set at once, so any further burn or cut within 0.3 s is ignored.
    lastCut = Time.time;

    foreach (Renderer r in destroyedRopeElement.GetComponentsInChildren<Renderer>()) {
      r.enabled = false;
    }

    // Parented to the segment and unparented before the segment is destroyed, so the particles
    // outlive it.
    GameObject particles = Instantiate(particlePrefab, destroyedRopeElement.transform.position, destroyedRopeElement.transform.rotation) as GameObject;
    particles.transform.parent = destroyedRopeElement.transform;
    particles.transform.position = new Vector3(particles.transform.position.x, particles.transform.position.y, particles.transform.position.z);

    ConfigurableJoint joint = destroyedRopeElement.GetComponent<ConfigurableJoint>();
    Rigidbody connectedBody = joint.connectedBody;
    if (connectedBody) {
      // AddForce uses the default force mode here, so splitForceUp 100 acts over one physics step
      // rather than as an impulse.
      connectedBody.AddForce((connectedBody.transform.position - destroyedRopeElement.transform.position).normalized * splitForceUp);
      EnableRopeOnlyPhysics(connectedBody);
    }
    
    // Elements before the cut are loosened but stay in the array. The one next to the cut loses
    // its joint, spins with a random sign and is pushed down.
    for (int i = 0; i < elements.Length; ++i) {
      if (!elements[i]) {
        continue; // already destroyed
      }
      if (elements[i] == destroyedRopeElement.rigidbody) {
        break;
      }
      if (!elements[i].gameObject.Is("Rope")) {
        continue;
      }

      ConfigurableJoint j = elements[i].GetComponent<ConfigurableJoint>();
      if (elements[i+1] == destroyedRopeElement.rigidbody) {
        Destroy(j);

        elements[i].AddTorque(Vector3.forward * splitTorqueDown * (UnityEngine.Random.value > 0.5f ? 1 : -1));
        elements[i].AddForce(Vector3.down * splitForceDown);
      }
      else if (j) {
        // sides that are falling fall down
        int tempI = i;
        JointDrive tempDrive = j.angularYZDrive; 
        tempDrive.positionSpring = 0;
        tempDrive.positionDamper = 0;
        j.angularYZDrive = tempDrive;

        // The side force scales with sin(i) times a random 0 to 2; with splitForceDownSide at 0 it
        // comes out as zero.
        elements[i].AddForce(Vector3.right * splitForceDownSide * Mathf.Sin((float)tempI) * UnityEngine.Random.Range(0, 2.0f));
      }
    }

    particles.transform.parent = null;
    Destroy(destroyedRopeElement);
    yield return new WaitForSeconds(0.6f);
    
    // Runs 0.6 s after the cut: removing the hinge lets the weight drop, and
    // changeWeightParametersOnCut sets mass 5 and angular drag 0.3.
    if (weightObject) {
      if (firstRopeElement && firstRopeElement.GetComponent<HingeJoint>()) {
        Destroy(firstRopeElement.GetComponent<HingeJoint>());
      }

      if (changeWeightParametersOnCut) {
        // basic state when not previously dependant on rope
        weightObject.rigidbody.mass = 5.0f;
        weightObject.rigidbody.angularDrag = 0.3f;
      }
    }
  }

  /// <summary>
  /// Follows connectedBody until a null or kinematic body, setting mass to half the local y scale,
  /// drag 0.2, no angular drag and free y motion.
  /// </summary>
  void EnableRopeOnlyPhysics(Rigidbody startElement) {
    Rigidbody element = startElement;
    int i = 0;
    while (element) {
      if (element.isKinematic) {
        break;
      }
      element.mass = 0.5f * (element.transform.localScale.y);
      element.drag = 0.2f;
      element.angularDrag = 0.0f;
      element.GetComponent<ConfigurableJoint>().yMotion = ConfigurableJointMotion.Free;

      //side forces
      if (i > 0 && (i + (UnityEngine.Random.Range(0, 1)) % 2) == 0) {
        element.AddForce(Vector3.right * splitForceUpSide);
      }
      // Random.Range(0, 1) on ints returns 0, so the left push reaches only the link at position
      // 1.
      if (i > 0 && (i - 1) + (UnityEngine.Random.Range(0, 1) % 2) == 0) {
        element.AddForce(Vector3.left * splitForceUpSide);
      }

      Rigidbody previousElement = element;
      element = previousElement.GetComponent<ConfigurableJoint>().connectedBody;
      i++;
    }
  }
}
