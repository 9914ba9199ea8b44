/*
 * Rotates this object toward the TargetHelper's LookAt target each LateUpdate, either fully in 3D
 * or as a single angle around local X. The Awake, Head and LookAt features must all be enabled;
 * CheckFeatures re-reads them on enable and on feature changes. Turning is limited by lookAtSpeed
 * in degrees per second, and positive infinity turns instantly.
 */
using UnityEngine;

/// <summary>
/// Makes the game object always turn towards the current target.
/// </summary>
public class LookAtComponent : WightComponent
{
	public bool enableLookAt = true;
	
    public bool rotateXOnly = false;
    public float lookAtSpeed = 500.0f;
    public float maxLookAngle = 180.0f;

    /// <summary>
    /// The local Euler angles from Initialize; LookAt2D keeps their y and z and replaces only x.
    /// </summary>
    protected Vector3 baseRotation;
    
    [Helper]
    protected TargetHelper targets;

    [Helper]
    protected FeatureHelper features;

	protected static Quaternion localForward = Quaternion.FromToRotation(Vector3.up, Vector3.forward);

    public override void Initialize()
    {
        base.Initialize();

        baseRotation = transform.localEulerAngles;
    }

    protected override void OnComponentEnable()
    {
        base.OnComponentEnable();
        CheckFeatures();
    }

    protected override void UpdateConsumers(bool register)
    {
        base.UpdateConsumers(register);
        events.Consume<FeatureEventArgs>("FEATURE_STATE_CHANGED", OnFeatureChange, register);
    }

    protected void OnFeatureChange(object sender, FeatureEventArgs args)
    {
        if (args.Feature.EqualsIgnoreCase("Awake") || args.Feature.EqualsIgnoreCase("Head") || args.Feature.EqualsIgnoreCase("LookAt")) {
            CheckFeatures();
        }
    }

    protected void CheckFeatures()
    {
	    enableLookAt = features.IsEnabled("Awake") && features.IsEnabled("Head") && features.IsEnabled("LookAt");
    }
	
    protected void LateUpdate()
    {
        if (!enableLookAt || targets.LookAt == null)
            return;

        if (rotateXOnly) {

            LookAt2D();

        } else {

            LookAt3D();
        }
    }
    
    protected void LookAt3D()
    {
        // Rotation towards target
        var worldToLocalTarget = (targets.LookAt.transform.position - Core.transform.position) + new Vector3(0, 0, -1);
        var lookAt = Quaternion.LookRotation(worldToLocalTarget);

        // Limit rotation
        if (maxLookAngle < 180) {
            var baseForward = Core.transform.TransformDirection(Vector3.forward);
            var lookAngle = Vector3.Angle(baseForward, worldToLocalTarget);
            if (lookAngle > maxLookAngle) {
				var maxRotation = Quaternion.LookRotation(baseForward);
                // Example: with maxLookAngle 60 and a target 90 degrees off the Core's forward,
                // Slerp goes 60/90 of the way from the forward rotation toward the target
                // rotation.
                lookAt = Quaternion.Slerp(maxRotation, lookAt, maxLookAngle / lookAngle);
            }
        }

		if (!float.IsPositiveInfinity(lookAtSpeed)) {
			var diffAngle = Quaternion.Angle(transform.rotation, lookAt);
			var rotationStep = lookAtSpeed * Time.deltaTime;
			// Example: 500 degrees per second at 60 fps allows about 8.3 degrees per frame.
			if (diffAngle > rotationStep) {
				lookAt = Quaternion.Slerp(transform.rotation, lookAt, rotationStep / diffAngle);
			}
		}

        transform.rotation = lookAt;
    }
    
    /// <summary>
    /// The angle from the previous frame, which the rate limit steps from toward the new angle.
    /// </summary>
    protected Angle lastRotation;

    protected void LookAt2D()
    {
        // Get direction to target
        var worldToTarget = (targets.LookAt.transform.position - Core.transform.position);
        // Uses the parent's axes, so the angle is measured in the same frame that localEulerAngles
        // is set in.
        var localToTarget = transform.parent.InverseTransformDirection(worldToTarget);

        // Calculate angle of the direction in the x/y plane
        var rot = baseRotation;

        // The negated atan2 of y over x gives the direction's angle in the parent's x/y plane.
        var targetRot = Angle.FromRadians(-Mathf.Atan2(localToTarget.y, localToTarget.x));

        if (!float.IsPositiveInfinity(lookAtSpeed)) {
            // Apply rotation speed limit
            var rotStep = lookAtSpeed * Time.deltaTime;
            var angleDiff = lastRotation.Distance(targetRot).Degrees;
            if (angleDiff > rotStep) {
                targetRot = lastRotation + (lastRotation.Difference(targetRot) * (rotStep / angleDiff));
            }
        }

        rot.x = targetRot.Degrees;
        transform.localEulerAngles = rot;

        lastRotation = targetRot;
    }
}
