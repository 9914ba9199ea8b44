using UnityEngine;
using System.Collections;

/// <summary>
/// Adds force to an object
/// </summary>
public class AddForceAction: WightAction {
    /// <summary>
    /// Where to apply the force
    /// </summary>
    public enum ApplyForceTo {
        /// <summary>
        /// Apply the force to this object
        /// </summary>
        Self,
        /// <summary>
        /// Argument to action
        /// </summary>
        Argument,
        /// <summary>
        /// Target to walk to set with the behaviour
        /// </summary>
        WalkTo,
        /// <summary>
        /// Target to look at set with the behaviour
        /// </summary>
        LookAt
    }

    /// <summary>
    /// Where the coordinate system for the force is
    /// </summary>
    public enum CoordianteSpace {
        /// <summary>
        /// The Core's local space
        /// </summary>
        Local,
        /// <summary>
        /// World space
        /// </summary>
        World,
        /// <summary>
        /// Direction for force to the force target
        /// </summary>
        Target,
        /// <summary>
        /// Like <code>Target</code>, only with the X sign
        /// </summary>
        TargetX,
        /// <summary>
        /// Like <code>Target</code>, only with the Y sign
        /// </summary>
        TargetY
    }

    /// <summary>
    /// Each named mode keeps Unity's ForceMode value, so the cast to ForceMode in AddForce and
    /// AddTorque passes it straight through; VelocityOverride follows them and is never passed to
    /// Unity.
    /// </summary>
    public enum ExtendedForceMode {
        // force mode are mirrored to ensure it's works right
        // if Unity changes theirs
        Force = (int)ForceMode.Force,
        Acceleration = (int)ForceMode.Acceleration,
        Impulse = (int)ForceMode.Impulse,
        VelocityChange = (int)ForceMode.VelocityChange,
        /// <summary>
        /// The calculated force forces the velocity to that value.
        /// <br />
        /// This means that the force is treated as a velocity instead,
        /// this makes the usually quadratic force law linear.
        /// </summary>
        VelocityOverride
    }

    /// <summary>
    /// Force vector
    /// </summary>
    public Vector3 fixedForce = new Vector3();
    /// <summary>
    /// Random force vector to be applied additionally to <code>fixedForce</code>
    /// </summary>
    public Vector3 randomForce = new Vector3();
    /// <summary>
    /// Randomizes the signs of the force
    /// </summary>
    public bool forceRandomSign = false;
    /// <summary>
    /// Torque vector
    /// </summary>
    public Vector3 fixedTorque = new Vector3();
    /// <summary>
    /// Random torque vector to be applied additionally to <code>fixedTorque</code>
    /// </summary>
    public Vector3 randomTorque = new Vector3();
    /// <summary>
    /// Randomizes the signs of the torque
    /// </summary>
    public bool torqueRandomSign = false;
    /// <summary>
    /// Coordinate space in which the forcen, and turn is applied
    /// </summary>
    public CoordianteSpace space = CoordianteSpace.World;
    /// <summary>
    /// Where the force relative to the body is applied
    /// </summary>
    public Vector3 relativeForcePosition = new Vector3();
    /// <summary>
    /// Forcemode for the whole operation
    /// </summary>
    public ExtendedForceMode forceMode = ExtendedForceMode.Force;
    /// <summary>
    /// Target type of the force
    /// </summary>
    public ContextTargetType target = ContextTargetType.Any;
    /// <summary>
    /// Where to apply the force
    /// </summary>
    public ApplyForceTo applyTo = ApplyForceTo.Self;
    /// <summary>
    /// Velocity override to avoid over-accelleration
    /// </summary>
    public float maxVelocity = float.PositiveInfinity;
    /// <summary>
    /// Seconds to keep applying the force every fixed step; zero or less applies it once and
    /// completes at once.
    /// </summary>
    public float duration = 0;

    /// <summary>
    /// For the Target spaces, reuse the direction measured at Execute instead of measuring it again
    /// each step.
    /// </summary>
    public bool keepDirection = false;

    public GroundingHelper.Restriction groundingRestriction = 0;

    public bool debug = false;

    [Helper]
    protected TargetHelper targets;
    [Helper]
    protected GroundingHelper grounding;
    [Helper]
    protected SoundHelper sounds;

    /// <summary>
    /// Body that gets the force, chosen anew on each Execute; state is shared, so one execution at
    /// a time is assumed.
    /// </summary>
    protected Rigidbody forceTarget;
    protected GameObject forceReference;

    protected Vector3 startDirection;
    protected Vector3 startForce;
    protected Vector3 startTorque;
    
    public AddForceAction() {
        contextType = typeof(EmptyTargetWightActionContext);
    }
    
    /// <summary>
    /// Target spaces need a direction in the context; also refuses while the own body is already at
    /// or above maxVelocity, compared as squared speeds.
    /// </summary>
    public override bool CanExecute(WightActionContext context) {
        var tcontext = context as TargetWightActionContext;
        tcontext.TargetType = target;
        return (space != CoordianteSpace.Target && space != CoordianteSpace.TargetX && space != CoordianteSpace.TargetY || tcontext.HasDirection)
            && grounding.CheckRestriction(groundingRestriction)
            && Core.rigidbody.velocity.sqrMagnitude < maxVelocity * maxVelocity;
    }

    /// <summary>
    /// Picks the body and the reference object, rolls force and torque once, then applies once or
    /// over the duration.
    /// </summary>
    public override void Execute(WightActionContext context) {
        base.Execute(context);

        var econtext = context as EmptyTargetWightActionContext;
        forceTarget = null;
        if(applyTo == ApplyForceTo.Argument) {
            // apply to argument
            if(econtext.ContextTarget == null) {
                // no argument
            } else {
                forceTarget = econtext.ContextTarget.rigidbody;
            }
        } else if(applyTo == ApplyForceTo.LookAt) {
            // apply to target we're looking at
            if(targets.LookAt != null) {
                forceTarget = targets.LookAt.rigidbody;
            }
        } else if(applyTo == ApplyForceTo.WalkTo) {
            // apply to target ee're walking to
            if(targets.WalkTo != null) {
                forceTarget = targets.WalkTo.rigidbody;
            }
        } else {
            forceTarget = Core.rigidbody;
        }
        // If no body was found, the action aborts.
        if(forceTarget == null) {
            Abort(context);
            return;
        }
        
        // The reference is what the direction points towards: the context target when moving
        // ourselves, otherwise ourselves, which pushes others away from us.
        if(forceTarget == Core.rigidbody) {
            // if we apply to ourself we move in acting target's direction
            forceReference = econtext.Target;
        } else {
            // otherwise in our own
            forceReference = Core.gameObject;
        }

        startDirection = ForceDirection(econtext);

        // calculate start force and torque
        startForce = fixedForce;
        // A single random factor scales all axes, so the random part keeps the direction of
        // randomForce; for example randomForce (0,10,0) with factor -0.5 adds (0,-5,0).
        startForce += randomForce * Random.Range(-1f, 1f);
        if(forceRandomSign) {
            startForce = startForce.RandomizeSigns();
        }
        startTorque = fixedTorque;
        startTorque += randomTorque * Random.Range(-1f, 1f);
        if(torqueRandomSign) {
            startTorque = startTorque.RandomizeSigns();
        }

        sounds.Play(this, "AddForce");

        if(duration > 0) {
            StartCoroutine(ApplyContinuous(econtext));
        } else {
            Apply(econtext);
            Complete(context);
        }
        
    }

    /// <summary>
    /// Applies once before the first wait; it stops early when the context ends, the duration
    /// passes, the grounding rule fails or our own speed reaches maxVelocity.
    /// </summary>
    protected IEnumerator ApplyContinuous(EmptyTargetWightActionContext context) {
        float startTime = Time.time;
        do {
            Apply(context);
            yield return new WaitForFixedUpdate();

            if(!context.IsExecuting || startTime + duration <= Time.time || !grounding.CheckRestriction(groundingRestriction)) {
                break;
            }

        } while(Core.rigidbody.velocity.sqrMagnitude < maxVelocity * maxVelocity);

        Complete(context);
    }

    /// <summary>
    /// Points from the force body towards the reference; only when no reference exists does it use
    /// the context direction.
    /// </summary>
    protected Vector3 ForceDirection(EmptyTargetWightActionContext context) {
        if(forceReference != null) {
            return forceReference.transform.position - forceTarget.transform.position;
        }
        return context.Direction;
    }

    // apply the actual impulse
    protected void Apply(EmptyTargetWightActionContext context) {
        // Kinematic bodies ignore forces, so they are skipped, not aborted.
        if(forceTarget == null || forceTarget.isKinematic) {
            return;
        }
        
        Vector3 reference = Vector3.zero;
        // Only the Target spaces need a reference; a zero reference skips them, which also keeps
        // LookRotation off a zero vector.
        if(space != CoordianteSpace.Local && space != CoordianteSpace.World) {
            if(keepDirection) {
                reference = startDirection;
            } else {
                reference = ForceDirection(context);
            }
        }
        
        // force
        if(fixedForce != Vector3.zero || randomForce != Vector3.zero) {
            if(space == CoordianteSpace.World) {
                AddForce(startForce, relativeForcePosition, forceMode);
            } else if(space == CoordianteSpace.Local) {
                AddRelativeForce(startForce, relativeForcePosition, forceMode);
            } else if(reference != Vector3.zero) {
                // Only the sign of the reference axis counts; for example a target to the left (x
                // = -3) turns force x of 5 into -5.
                if(space == CoordianteSpace.TargetX) {
                    Vector3 adjusted = startForce;
                    adjusted.x *= Mathf.Sign(reference.x);
                    AddForce(adjusted, relativeForcePosition, forceMode);
                } else if(space == CoordianteSpace.TargetY) {
                    Vector3 adjusted = startForce;
                    adjusted.y *= Mathf.Sign(reference.y);
                    AddForce(adjusted, relativeForcePosition, forceMode);
                } else {
                    // Turns the force so its local Z axis points along the reference.
                    Quaternion rotation = Quaternion.LookRotation(reference);
                    AddForce(rotation * startForce, relativeForcePosition, forceMode);
                }
            }
        }
        
        // torque
        if(fixedTorque != Vector3.zero || randomTorque != Vector3.zero) {
            if(space == CoordianteSpace.World) {
                AddTorque(startTorque, forceMode);
            } else if(space == CoordianteSpace.Local) {
                // relative torque
                AddRelativeTorque(startTorque, forceMode);
            } else if(reference != Vector3.zero) {
                if(space == CoordianteSpace.TargetX) {
                    // adjust torque sign based on target direction
                    Vector3 adjusted = startTorque;
                    // Opposite sign to the force case: a target to the right (x > 0) negates the
                    // torque.
                    adjusted *= Mathf.Sign(reference.x) * -1;
                    AddTorque(adjusted, forceMode);
                } else if(space == CoordianteSpace.TargetY) {
                    // adjust torque sign based on target direction
                    Vector3 adjusted = startTorque;
                    adjusted *= Mathf.Sign(reference.y) * -1;
                    AddTorque(adjusted, forceMode);
                } else {
                    Quaternion rotation = Quaternion.LookRotation(reference);
                    AddTorque(rotation * startTorque, forceMode);
                }
            }
        }
    }

    protected void AddForce(Vector3 force, Vector3 atPosition, ExtendedForceMode forceMode) {
        Vector3 position = forceTarget.transform.position;
        // The override sets the velocity outright and ignores the force position.
        if(forceMode == ExtendedForceMode.VelocityOverride) {
            forceTarget.velocity = force;
        } else {
            // The force position is local to the body, so it is moved into world space first.
            position = forceTarget.transform.TransformPoint(atPosition);
            forceTarget.AddForceAtPosition(force, position, (ForceMode)forceMode);
        }
    }

    protected void AddRelativeForce(Vector3 force, Vector3 atPosition, ExtendedForceMode forceMode) {
        AddForce(forceTarget.transform.TransformDirection(force), atPosition, forceMode);
    }

    protected void AddTorque(Vector3 torque, ExtendedForceMode forceMode) {
        if(forceMode == ExtendedForceMode.VelocityOverride) {
            forceTarget.angularVelocity = torque;
        } else {
            forceTarget.AddTorque(torque, (ForceMode)forceMode);
        }
    }

    protected void AddRelativeTorque(Vector3 torque, ExtendedForceMode forceMode) {
        if(forceMode == ExtendedForceMode.VelocityOverride) {
            // Angular velocity is in world space, so local torque is turned into world space
            // before it is set.
            torque = forceTarget.transform.TransformDirection(torque);
            forceTarget.angularVelocity = torque;
        } else {
            forceTarget.AddRelativeTorque(torque, (ForceMode)forceMode);
        }
    }

}
