/*
 * Gives a scene object its physical behaviour in a side-scroller. FixedUpdate pins the object to a
 * depth plane and one of two facings, adds optional extra gravity, and raises drag above a speed
 * cap; Update does the pinning for objects without a rigidbody. An object with a hurtMapping picks
 * a hurt type from its impact speed when a collision or trigger begins, applies it through Hurt,
 * and loses hitpoints until its thrownDestroyed prefab replaces it. Enabling and disabling set up
 * ignored collisions and camera targeting. Static helpers convert between Relations ground
 * identities and hardness values.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StrangeObject : Identity {
    /// <summary>
    /// Compared with the squared speed, so impacts slower than 1 unit per second hurt nothing.
    /// </summary>
    protected const      float    sqrOwnMinimumVelocity = 1;
    /// <summary>
    /// Largest angle in degrees between the contact normal and the relative velocity at which a
    /// thrown object still hurts the player.
    /// </summary>
    protected const      float    maxNormalAngle = 65;

    public bool          limitPosition;
    public float         limitedPositionIs;
    public bool          limitRotation;
    public bool          sleepAtStart;
    public float         extraGravity;
    public GameObject[]  noCollisionsWith;
    public string        noCollisionsWithGroups;
    public GameObject    collisionPlaylist;
    public Hardness      hardness = Hardness.None;
    public HurtMapping[] hurtMapping;
    public GameObject    thrownDestroyed;
    public float         maxVelocity = float.PositiveInfinity;
    public int           hitpoints;
    public Hardness      selfDamageOnHardness = Hardness.None;
    public float         punchStrengthFactor = 1f;
    public bool          secondaryCameraTarget;
    public PickupBehavior pickup;
    public GameObject    pickupDummy;

    /// <summary>
    /// HardnessOf searches these keys among the object's identities. WetGround is not in the
    /// Relations tree, so it only matches when a component reports it.
    /// </summary>
    protected static Dictionary<string,Hardness>    groundToHardness = new Dictionary<string,Hardness>(StringComparer.OrdinalIgnoreCase) { 
        { "WetGround", Hardness.MudGround },
        { "MudGround", Hardness.MudGround },
        { "GrassGround", Hardness.GrassGround },
        { "WoodGround", Hardness.WoodGround },
        { "TimberGround", Hardness.TimberGround },
        { "RockGround", Hardness.RockGround }
    };

    /// <summary>
    /// Reverse lookup for GroundTypeOf; non-ground hardness values are folded into a ground name,
    /// for example Creature becomes WoodGround and Rock becomes RockGround.
    /// </summary>
    protected static Dictionary<Hardness,string>    hardnessToGround = new Dictionary<Hardness,string> {
        { Hardness.MudGround, "MudGround" },
        { Hardness.Grass, "GrassGround" },
        { Hardness.GrassGround, "GrassGround" },
        { Hardness.Wood, "WoodGround" },
        { Hardness.Creature, "WoodGround" },
        { Hardness.WoodGround, "WoodGround" },
        { Hardness.TimberGround, "TimberGround" },
        { Hardness.Rock, "RockGround" },
        { Hardness.RockGround, "RockGround" }
    };

    protected static Dictionary<string,Hardness>    nameToHardness = new Dictionary<string, Hardness>(StringComparer.OrdinalIgnoreCase) {
        { "Mud", Hardness.MudGround },
        { "MudGround", Hardness.MudGround },
        { "Grass", Hardness.Grass },
        { "GrassGround", Hardness.GrassGround },
        { "Creature", Hardness.Creature },
        { "Wood", Hardness.Wood },
        { "WoodGround", Hardness.WoodGround },
        { "TimberGround", Hardness.TimberGround },
        { "Rock", Hardness.Rock },
        { "RockGround", Hardness.RockGround }
    };

    /// <summary>
    /// Maps a ground hardness to its plain counterpart, for example TimberGround to Wood; any other
    /// value has no fallback.
    /// </summary>
    protected static Dictionary<Hardness,Hardness>    hardnessFallbacks = new Dictionary<Hardness,Hardness>() {
        { Hardness.GrassGround, Hardness.Grass },
        { Hardness.WoodGround, Hardness.Wood },
        { Hardness.TimberGround, Hardness.Wood },
        { Hardness.RockGround, Hardness.Rock }
    };

    /// <summary>
    /// Precedence: a hardness set on the StrangeObject at the collider's physics root, then the
    /// first groundToHardness key among the object's identities, then Grass. An object that reports
    /// no identities counts as GrassGround and so gets GrassGround; plain Grass is left for objects
    /// whose identities include no ground.
    /// </summary>
    public static Hardness  HardnessOf(GameObject target) {
        if (target.collider != null)
            target = target.collider.PhysicsRoot();

        StrangeObject  strange = target.GetComponent<StrangeObject>();

        if (strange != null && strange.hardness != Hardness.None)
            return strange.hardness;

        string groundType = Relations.IdentitiesOf(target, groundToHardness.Keys).FirstOrDefault();

        if (groundType != null)
            return groundToHardness[groundType];

        return Hardness.Grass;
    }

    /// <summary>
    /// Checks in the opposite order from HardnessOf: first a reported identity under Ground, then
    /// the StrangeObject's hardness mapped through hardnessToGround. Returns null if neither gives
    /// a result.
    /// </summary>
    public static string  GroundTypeOf(GameObject target) {
        if (target.collider != null)
            target = target.collider.PhysicsRoot();

        string groundType = Relations.ChildIdentitiesOf(target, "Ground").FirstOrDefault();

        if (groundType != null)
            return groundType;

        StrangeObject  strange = target.GetComponent<StrangeObject>();

        if (strange != null && strange.hardness != Hardness.None)
            return hardnessToGround[strange.hardness];

        return null;
    }

    /// <summary>
    /// Removes the six-letter suffix, so "RockGround" becomes "Rock"; other names come back
    /// unchanged. The suffix test is case-sensitive.
    /// </summary>
    public static string  SimpleGroundType(string groundType) {
        if (groundType.EndsWith("Ground"))
            return groundType.Substring(0, groundType.Length - 6);

        return groundType;
    }

    public static Hardness  NameToHardness(string name) {
        if (nameToHardness.ContainsKey(name))
            return nameToHardness[name];

        return Hardness.None;
    }

    public static Hardness  SoundFallback(Hardness hardness) {
        if (hardnessFallbacks.ContainsKey(hardness))
            return hardnessFallbacks[hardness];

        return Hardness.None;
    }

    protected Transform  tf;
    protected Rigidbody  rb;
    protected string[]   ignoreGroups;

    /// <summary>
    /// Per-second tolerances set to twice the rigidbody's sleep thresholds; FixedUpdate scales them
    /// by the step time before it corrects any drift.
    /// </summary>
    protected float      minPositionOffset;
    protected float      minRotationOffset;
    protected float      limitedYRotation;
    protected Vector3    lastPosition;
    protected Vector3    lastVelocity;
    protected float      initialDrag;
    protected bool       hasBeenDestroyed;

    [NonSerialized] public float  silentUntil;

    /// <summary>
    /// Picks one of the two allowed facings. A rotation more than 90 degrees from identity faces
    /// 180 and any other faces 0; for example, a yaw of 170 gives 180 and a yaw of 30 gives 0.
    /// </summary>
    protected void FindLimitedYRotation() {
        if (limitRotation) {
            if (Quaternion.Angle(Quaternion.Euler(0,0,0), transform.rotation) > 90)
                limitedYRotation = 180;
            else
                limitedYRotation = 0;
        }
    }

    protected void Start() {
        tf = transform;
        rb = rigidbody;

        if (rb != null) {
            initialDrag = rb.drag;
            minPositionOffset = 2 * rb.sleepVelocity;
            minRotationOffset = 2 * rb.sleepAngularVelocity;
            FindLimitedYRotation();
        }

        // A serialized value outside the enum is reset to None, so later comparisons and lookups
        // only see defined values.
        if (!Enum.IsDefined(typeof(Hardness), hardness))
            hardness = Hardness.None;

        if (sleepAtStart && rb != null)
            rb.Sleep();

        if (secondaryCameraTarget)
            SetSecondaryTarget(secondaryCameraTarget);
    }

    protected void FixedUpdate() {
        if (rb == null || rb.IsSleeping())
            return;

        // Remember the velocity now, since OnCollisionEnter will have the velocity already zeroed
        if (hurtMapping != null && hurtMapping.Length > 0)
            lastVelocity = rb.velocity;

        // Constrain position to the 2D side-scroller plane.
        if (limitPosition) {
            // Small drift is tolerated, and z is corrected only when it is off by more than this
            // step's tolerance. Kinematic bodies are moved through the transform; other bodies use
            // MovePosition, so the physics engine moves them.
            if (Mathf.Abs(tf.position.z - limitedPositionIs) > minPositionOffset * Time.deltaTime) {
                Vector3  newPosition = tf.position;
                newPosition.z = limitedPositionIs;

                if (rb.isKinematic)
                    tf.position = newPosition;
                else
                    rb.MovePosition(newPosition);
            }
        }

        if (limitRotation) {
            float  threshold = minRotationOffset * Time.deltaTime;

            // eulerAngles reports angles from 0 to 360, so a slight tilt the other way reads close
            // to 360 and is corrected too. The z angle is kept, so the object can still roll in
            // its plane.
            if (Mathf.Abs(tf.eulerAngles.x) > threshold || Mathf.Abs(tf.eulerAngles.y - limitedYRotation) > threshold) {
                Vector3  newRotation = new Vector3(0, limitedYRotation, tf.eulerAngles.z);

                if (rb.isKinematic)
                    tf.eulerAngles = newRotation;
                else
                    rb.MoveRotation(Quaternion.Euler(newRotation));
            }
        }

        // Apply additional gravity. By doing it this way, we can selectively (de)activate
        // it after scene load -- we can't do that through the normal system, since the 
        // scene is serialized with the initial value.
        if (extraGravity != 0) {
            Vector3  currentPosition = transform.position;

            // Force is added only when the object moved more than 0.01 units since the last step,
            // so a body that is lying still gets none.
            if ((currentPosition - lastPosition).sqrMagnitude > 0.0001f) // not resting
                rb.AddForce(Vector3.down * extraGravity, ForceMode.Acceleration);

            lastPosition = currentPosition;
        }

        if (maxVelocity < float.PositiveInfinity) {
            // Extra drag ramps up over speeds from maxVelocity - 1 to maxVelocity + 2. With
            // maxVelocity 10, a speed of 9 or less adds 0, 10.5 adds 5, and 12 or more adds the
            // full 10. Below the ramp, drag goes back to its initial value.
            float  amount    = Mathf.Clamp01((rb.velocity.magnitude - maxVelocity + 1) / 3);
            float  maxDrag   = initialDrag + amount * 10;

            if (rb.drag != maxDrag)
                rb.drag = maxDrag;
        }
    }

    // This Update handles the limit when the object has no rigidbody; FixedUpdate handles it otherwise
    protected void Update() {
        // Without a rigidbody there is no tolerance, so position and rotation are set exactly on
        // every frame.
        if (rb != null)
            return;

        if (limitPosition) {
            Vector3  newPosition = tf.position;
            newPosition.z = limitedPositionIs;
            tf.position = newPosition;
        }

        if (limitRotation)
            tf.eulerAngles = new Vector3(0, limitedYRotation, tf.eulerAngles.z);
    }

    protected void OnCollisionEnter(Collision collision) {
        if (hurtMapping != null && hurtMapping.Length > 0)
            ThrownCollisionEnter(collision);

        CollisionSounds.SharedInstance.PlaySoundForCollision(this, collision);
    }

    protected void OnTriggerEnter(Collider other) {
        if (hurtMapping != null && hurtMapping.Length > 0)
            ThrownTriggerEnter(other);
    }

    protected override void OnEnable() {
        base.OnEnable();

        // tf is only set in Start, which runs after the first OnEnable and does the first
        // registration itself; this line covers later re-enables.
        if (secondaryCameraTarget && tf != null)
            SetSecondaryTarget(true);

        if (noCollisionsWith != null && noCollisionsWith.Length > 0) {
            foreach (GameObject target in noCollisionsWith) {
                if (target == null || !target.activeInHierarchy)
                    continue;

                // Inactive targets are skipped and are not looked at again until the next enable.
                Collider[]  colliders = target.GetComponentsInChildren<Collider>();
                CollisionGroup.IgnoreCollisions(true, Colliders, colliders);
            }
        }

        if (!string.IsNullOrEmpty(noCollisionsWithGroups)) {
            // The group list is parsed once and kept for the lifetime of the object.
            if (ignoreGroups == null)
                ignoreGroups = noCollisionsWithGroups.SplitCommaSeparated();

            foreach (string group in ignoreGroups)
                CollisionGroup.IgnoreCollisions(group, true, Colliders);

            // OnDisable removes this handler, so each enable adds one subscription and each
            // disable takes it away.
            CollisionGroup.GroupChanged += UpdateIgnoreCollisions;
        }

        FindLimitedYRotation();
    }

    /// <summary>
    /// Keeps group ignores up to date: a collider that joins a listed group is ignored, and one
    /// that leaves it (added false) collides again.
    /// </summary>
    protected void UpdateIgnoreCollisions(string groupName, bool added, Collider[] changed) {
        if (!ignoreGroups.Contains(groupName))
            return;

        CollisionGroup.IgnoreCollisions(added, Colliders, changed);
    }

    protected override void OnDisable() {
        base.OnDisable();

        if (secondaryCameraTarget)
            SetSecondaryTarget(false);

        if (!string.IsNullOrEmpty(noCollisionsWithGroups))
            CollisionGroup.GroupChanged -= UpdateIgnoreCollisions;
    }

    /// <summary>
    /// Stores the flag, then announces the transform on the global bus as a camera target to add or
    /// remove.
    /// </summary>
    public void SetSecondaryTarget(bool register) {
        secondaryCameraTarget = register;

        GlobalEvents.Bus.Fire("CAMERA_TARGET", this, new CameraTargetEventArgs(transform, register));
    }

    protected void  ThrownCollisionEnter(Collision collision) {
        if (rb == null || hurtMapping.Length == 0 || hurtMapping == null)
            return;

        if (lastVelocity.sqrMagnitude < sqrOwnMinimumVelocity)
            return;

        if (Relations.Is(collision.gameObject, "Player")) {
            // Only a player hit is filtered this way: contact normal and relative velocity are
            // compared by angle.
            float normalAngle = Vector2.Angle(collision.contacts[0].normal, collision.relativeVelocity);

            if (normalAngle > maxNormalAngle) // player will get hit by own throw if lands on head
                return;
        }

        // The Vector2 casts drop z, so speeds are measured in the play plane. The smaller of own
        // and relative speed counts: own velocity (4, 3) gives 5, and with a relative speed of 8
        // the hurt speed is 5.
        float myVelocity    = ((Vector2)lastVelocity).magnitude;
        float theirVelocity = ((Vector2)collision.relativeVelocity).magnitude;
        float velocity      = Mathf.Min(myVelocity, theirVelocity);

        CheckHurt(collision.collider.PhysicsRoot(), velocity);
    }

    protected void  ThrownTriggerEnter(Collider other) {
        if (rb == null || hurtMapping.Length == 0 || hurtMapping == null)
            return;

        if (lastVelocity.sqrMagnitude < sqrOwnMinimumVelocity)
            return;

        // A trigger gives no relative velocity, so only the object's own planar speed is used.
        float velocity      = ((Vector2)lastVelocity).magnitude;

        CheckHurt(other.PhysicsRoot(), velocity);
    }

    protected void  CheckHurt(GameObject other, float velocity) {
        // The table is read as rising speed bands; a speed below the first entry does nothing.
        if (velocity < hurtMapping[0].speed)
            return;

        // The scan stops at the first threshold above the speed, which is one past the band that
        // applies. Example: speeds 2, 5, 9 and velocity 6 give index 1.
        int   i = 1;

        for (; i < hurtMapping.Length; i++) {
            if (velocity < hurtMapping[i].speed)
                break;
        }

        i--;

        HurtType  hurtType = hurtMapping[i].hurtType;

        HurtResponse  response = Hurt.Apply(this, other, hurtType);

        // A hurt or a broken weapon costs this object one hitpoint. Otherwise it can still lose
        // one by striking a surface at least as hard as selfDamageOnHardness, compared by enum
        // order.
        if (response.IsSet(HurtResponse.Hurt) || response.IsSet(HurtResponse.BreakWeapon))
            TakeDamage(1);
        else if (selfDamageOnHardness != Hardness.None) {
            Hardness  surface = HardnessOf(other);

            if (surface != Hardness.None && surface >= selfDamageOnHardness)
                TakeDamage(1);
        }
    }

    protected void  TakeDamage(int damage) {
        // A missing destruction prefab or zero hitpoints makes the object unbreakable. With
        // hitpoints 3, the object survives two damaging hits and breaks on the third.
        if (thrownDestroyed == null || hitpoints == 0)
            return;

        hitpoints -= damage;

        if (hitpoints <= 0)
            DestroyObject();
    }

    protected void  DestroyObject() {
        // The flag stops a second prefab from spawning when more hits arrive before the object is
        // gone.
        if (hasBeenDestroyed)
            return;

        hasBeenDestroyed = true;

        GameObject        prefab = Containers.InstantiateAt(thrownDestroyed, transform.position);
        ParticleEmitter[] emitters = prefab.GetComponentsInChildren<ParticleEmitter>();

        // Scales each emitter's x velocity and angular velocity by the throw's last x velocity, so
        // the debris follows the throw; a lastVelocity.x of -2 mirrors these values and doubles
        // them.
        foreach (ParticleEmitter emitter in emitters) {
            Vector3  tempDir = emitter.worldVelocity;
            tempDir.x *= lastVelocity.x;
            emitter.worldVelocity = tempDir;
            emitter.angularVelocity *= lastVelocity.x;
        }

        gameObject.DestroyNicely();
    }

    [Serializable]
    public class HurtMapping {
        public float     speed;
        public HurtType  hurtType;
    }
}
