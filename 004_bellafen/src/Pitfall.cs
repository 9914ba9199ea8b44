/*
 * Makes a trigger volume act as a spike pit. Bodies inside it are graded by the angle and speed of
 * their velocity in the pit's local frame and hurt. Those in attachRelations, and dead players
 * always, are pinned by a ConfigurableJoint stored per physics root in joints, which also stops a
 * root being handled again while its joint lives. Pinned non-Big bodies get a delayed slide, and a
 * pinned root leaving the trigger above the pit's local origin is freed and spun.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Pitfall : MonoBehaviour {
    #region Public Fields

    public bool alwaysDeadly = false;
    public bool shallowHurt = false;

    #endregion

    #region Protected Fields

    /// <summary>
    /// Kinematic child that joints hang from when a Rigidbody exists above the pit; null means
    /// joints are built on the victim and anchored in world space.
    /// </summary>
    protected Rigidbody jointTarget;

    protected float playerMinWalkSpeed = 16.0f;
    protected float exitTorque = 10.0f;
    /// <summary>
    /// Degrees between local velocity and local down: up to sharpAngle is a straight fall, up to
    /// shallowAngle a glancing one, and beyond that there is no hurt.
    /// </summary>
    protected float sharpAngle = 70.0f;
    protected float shallowAngle = 135.0f;

    protected string[] attachRelations = new string[] { "PlayerDead", "Pine", "Log", "Crate" };
    protected string[] reflectRelations = new string[] { "Small" };
    protected string[] ignoreRelations = new string[] { "Fenlight" };

    protected Dictionary<GameObject, Joint> joints = new Dictionary<GameObject, Joint>();

    #endregion

    #region MonoBehaviour Messages

    protected void Start()
    {
        var body = this.gameObject.GetComponentInParents<Rigidbody>();
        if (body != null)
        {
            var target = new GameObject("JointTarget");
            target.transform.parent = this.transform;
            target.transform.localPosition = Vector3.zero;
            target.transform.localRotation = Quaternion.identity;

            this.jointTarget = target.AddComponent<Rigidbody>();
            this.jointTarget.isKinematic = true;
        }
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.Is("Big") && other.attachedRigidbody != null)
        {
            other.attachedRigidbody.AddTorque(Vector3.forward * 20.0f.Randomize(), ForceMode.Impulse);
        }
    }

    protected void OnTriggerStay(Collider other)
    {
        var root = other.PhysicsRoot();
        // && binds first: leave when the collider has no body, or when its root already has a live
        // joint.
        if (other.attachedRigidbody == null || this.joints.ContainsKey(root) && this.joints[root] != null)
        {
            return;
        }

        if (root.Is("PlayerDead"))
        {
            var sound = Sound.Play(this, "SpikedPlayer");
            if (sound != null)
            {
                sound.SetPosition(root.transform.position);
            }

            this.Attach(root);
            return;
        }

        if (root.Is(this.ignoreRelations))
        {
            return;
        }

        var localVelocity = this.transform.InverseTransformDirection(other.attachedRigidbody.velocity);
        // 0 degrees means moving straight down the pit's local y axis; 180 means straight up.
        var angle = Vector3.Angle(localVelocity, Vector3.down);

        if (root.Is(this.reflectRelations))
        {
            var velocity = other.attachedRigidbody.velocity;
            var angularVelocity = other.attachedRigidbody.angularVelocity;
            // Only fast sideways movement (more than 10 along local x) is deflected, and then on
            // average on one stay step in four.
            if (Mathf.Abs(localVelocity.x) > 10.0f && Random.value < 0.25f)
            {
                var newVelocity = velocity;
                var newAngular = angularVelocity;

                var ri = Random.Range(0,3);
                if (ri == 0) // Si, scherzo
                {
                    newVelocity = velocity * -1.0f;
                    newAngular = angularVelocity * -1.0f;
                }
                else if (ri == 1) // Simple slam down.
                {
                    // Slerp also blends length: a velocity of (12,0,0) becomes about 6.5 long,
                    // pointing 45 degrees down, and about 1.6 after the 0.25 scale below.
                    newVelocity = Vector3.Slerp(velocity, Vector3.down, 0.5f);
                    newAngular.z = Mathf.Sign(newAngular.x) * Mathf.Abs(newAngular.z);
                }
                else // Simple somersault
                {
                    newVelocity = Vector3.Slerp(velocity, Vector3.up, 0.5f);
                    newAngular.z = -Mathf.Sign(newAngular.x) * Mathf.Abs(newAngular.z);
                }
                other.attachedRigidbody.velocity = newVelocity * 0.25f;
                other.attachedRigidbody.angularVelocity = newAngular * 0.75f;
            }
        }

        // Deflection does not return, so Small bodies are still graded here, using the velocity
        // read before the change.
        var hurtType = HurtType.None;

        if (root.Is("Player"))
        {
            hurtType = this.HurtForPlayer(root, angle, localVelocity);
        }
        else
        {
            hurtType = this.HurtForGeneric(root, angle, localVelocity);
        }

        // Every result but Yes and None goes to Hurt.Apply at once; Yes waits for the position
        // test below.
        if (hurtType != HurtType.Yes && hurtType != HurtType.None)
        {
            Hurt.Apply(this, root, hurtType);
        }

        if (hurtType == HurtType.Yes)
        {
            var pos = this.transform.InverseTransformPoint(root.transform.position);
            // Yes counts only once the root's origin is at or below the pit's local origin, so a
            // body still above it is left for a later stay step.
            if (pos.y <= 0.0f)
            {
                Hurt.Apply(this, root, hurtType);

                if (root.Is(this.attachRelations))
                {
                    var sound = Sound.Play(this, "Spiked");
                    if (sound != null)
                    {
                        sound.SetPosition(root.transform.position);
                    }

                    this.Attach(root);
                }
            }
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        // Keys are copied because entries are removed in the loop; destroyed keys or joints are
        // pruned before the lookup below.
        foreach (var key in joints.Keys.ToArray())
        {
            if (key == null || joints[key] == null)
            {
                joints.Remove(key);
            }
        }

        var root = other.PhysicsRoot();
        if (this.joints.ContainsKey(root))
        {
            var pos = this.transform.InverseTransformPoint(root.transform.position);
            // A pinned root that leaves above the pit is freed; one leaving below keeps its joint.
            if (pos.y > 0.0f)
            {
                this.StartCoroutine(this.DestroyAndTurn(root));
            }
        }
    }

    #endregion

    #region Protected Methods

    protected HurtType HurtForPlayer(GameObject root, float angle, Vector3 localVelocity)
    {
        var hurtType = this.HurtForGeneric(root, angle, localVelocity);
        // Only a full hurt is softened: a grounded player slower than playerMinWalkSpeed (squared
        // speed under 256) gets StunAttack or No, by shallowHurt.
        if (hurtType == HurtType.Yes)
        {
            var core = root.GetComponent<WightCore>();
            if (core != null)
            {
                var grounding = core.GetHelper<GroundingHelper>();
                if (grounding.IsGrounded)
                {
                    if (root.rigidbody.velocity.sqrMagnitude < playerMinWalkSpeed*playerMinWalkSpeed)
                    {
                        return this.shallowHurt ? HurtType.StunAttack : HurtType.No;
                    }
                }
            }
        }
        return hurtType;
    }

    protected HurtType HurtForGeneric(GameObject root, float angle, Vector3 localVelocity)
    {
        // alwaysDeadly skips every test. Otherwise angle 100 gives StunAttack or No by
        // shallowHurt, and angle 30 is deadly only with local y velocity below -8.
        if (!this.alwaysDeadly)
        {
            if (angle > this.shallowAngle)
            {
                return HurtType.No;
            }

            if (angle > this.sharpAngle)
            {
                return this.shallowHurt ? HurtType.StunAttack : HurtType.No;
            }

            if (localVelocity.y > -8.0f)
            {
                return HurtType.No;
            }
        }

        return HurtType.Yes;
    }

    protected void Attach(GameObject root)
    {
        root.rigidbody.velocity = Vector3.zero;
        var joint = this.CreateJoint(root);
        this.joints[root] = joint;

        if (!root.Is("Big"))
        {
            this.StartCoroutine(this.SlideCoroutine(root, joint));
        }
    }

    protected ConfigurableJoint CreateJoint(GameObject root)
    {
        ConfigurableJoint joint;
        if (this.jointTarget != null)
        {
            joint = this.jointTarget.gameObject.AddComponent<ConfigurableJoint>();
            joint.connectedBody = root.rigidbody;
        }
        else
        {
            joint = root.AddComponent<ConfigurableJoint>();
            joint.configuredInWorldSpace = true;
            joint.axis = this.transform.right;
        }

        // Position and x/y rotation are locked; only rotation about z may swing, up to 5 degrees.
        joint.zMotion = joint.yMotion = joint.xMotion = ConfigurableJointMotion.Locked;
        joint.angularYMotion = joint.angularXMotion = ConfigurableJointMotion.Locked;
        joint.angularZMotion = ConfigurableJointMotion.Limited;
        joint.angularZLimit = new SoftJointLimit() { limit = 5.0f };

        return joint;
    }

    protected IEnumerator SlideCoroutine(GameObject root, ConfigurableJoint joint)
    {
        yield return new WaitForSeconds(Random.Range(1.0f, 3.0f));
        // Stop if the joint was destroyed or replaced during the 1 to 3 second wait.
        if (joint == null || !this.joints.ContainsKey(root) || this.joints[root] != joint)
        {
            yield break;
        }

        var slideDown = false;
        if (this.jointTarget == null)
        {
            var localUp = this.transform.TransformDirection(Vector3.up);
            var angle = Vector3.Angle(localUp, Vector3.up);
            // Only a world-anchored joint on a pit whose up is within 45 degrees of world up gets
            // the timed slide; for the rest, y movement stays free.
            slideDown = angle < 45.0f;
        }

        joint.yMotion = ConfigurableJointMotion.Free;
        root.rigidbody.WakeUp();

        if (slideDown)
        {
            joint.yMotion = ConfigurableJointMotion.Limited;
            joint.linearLimit = new SoftJointLimit() { spring = 10.0f, damper = 10.0f };
            yield return new WaitForSeconds(1.0f);

            // After one second of sprung movement the joint is rebuilt with locked motion.
            Destroy(joint);
            this.joints[root] = this.CreateJoint(root);
        }
    }

    protected IEnumerator DestroyAndTurn(GameObject root)
    {
        Destroy(this.joints[root]);
        this.joints.Remove(root);

        // Wait one physics step so the destroyed joint no longer holds the body when the torque
        // lands.
        yield return new WaitForFixedUpdate();

        var torque = Vector3.forward * this.exitTorque;
        var localUp = this.transform.TransformDirection(Vector3.up);
        var angle = Vector3.Angle(localUp, Vector3.right);
        // Spin is reversed when the pit's up points within 90 degrees of world right, giving -10
        // about z with the default exitTorque.
        if (angle < 90.0f)
        {
            torque = torque * -1.0f;
        }

        root.rigidbody.AddTorque(torque, ForceMode.Impulse);
    }

    #endregion
}
