/*
 * Keeps a shared lookup table that says, for each listed Unity value type or component, which of
 * its members to write and whether the type may be read back. Each entry is a
 * SerializationInstruction made by one of three factory methods. Those methods set a
 * SerializationStrategy, an optional list of member names, a DeserializationStrategy and an
 * optional warning string. Nothing here reads or writes objects itself. Member names are plain
 * strings, so a misspelt name is not caught when compiling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Serves only as a container: it has no instance state, and its nested types and static table are
/// reached through the class name.
/// </summary>
public class UnitySerializationInstructions
{
	/// <summary>
	/// Holds the instruction for one type. All four fields are public and mutable, so changing an
	/// instruction fetched from the shared table changes what every later lookup of that type
	/// returns.
	/// </summary>
	public class SerializationInstruction
	{
		/// <summary>
		/// These initial values are the defaults a bare constructor produces: AllPublicFields, a
		/// null member list, AllMembers and no warning. The factories rely on them for any field
		/// they leave unset.
		/// </summary>
		public SerializationStrategy serialization = SerializationStrategy.AllPublicFields;
		/// <summary>
		/// Set only by CustomMemberList; for the two "all public" strategies it stays null, so
		/// readers must check the strategy before using it. The array is stored by reference, not
		/// copied.
		/// </summary>
		public string[] memberList = null;
		/// <summary>
		/// Only the ParticleEmitter entry sets this to IgnoreType; every other entry keeps
		/// AllMembers.
		/// </summary>
		public DeserializationStrategy deserialization = DeserializationStrategy.AllMembers;
		/// <summary>
		/// Human-readable note on what the chosen members leave out. It is null when there is
		/// nothing to report, as for Transform, while AudioSource notes that custom rolloff curves
		/// are lost.
		/// </summary>
		public string warning = null;
		
		/// <summary>
		/// Sets only deserialization and warning and keeps the AllPublicFields default for
		/// serialization. Plain value types such as Vector3, Color and Matrix4x4 use it.
		/// </summary>
		public static SerializationInstruction AllPublicFields(string warning = null, DeserializationStrategy deserialization = DeserializationStrategy.AllMembers) {
			return new SerializationInstruction() {deserialization = deserialization, warning = warning};
		}
		
		/// <summary>
		/// Same as AllPublicFields apart from the strategy. Light is the only table entry that
		/// passes a warning through it.
		/// </summary>
		public static SerializationInstruction AllPublicProperties(string warning = null, DeserializationStrategy deserialization = DeserializationStrategy.AllMembers) {
			return new SerializationInstruction() {serialization = SerializationStrategy.AllPublicProperties, deserialization = deserialization, warning = warning};
		}
		
		/// <summary>
		/// Because members is the first and only required parameter, table entries pass warning and
		/// deserialization by name after it. For example, Rect yields serialization
		/// CustomMemberList, memberList {"x","y","width","height"} in that order, deserialization
		/// AllMembers and a null warning.
		/// </summary>
		public static SerializationInstruction CustomMemberList(string[] members, string warning = null, DeserializationStrategy deserialization = DeserializationStrategy.AllMembers) {
			return new SerializationInstruction() {serialization = SerializationStrategy.CustomMemberList, memberList = members, deserialization = deserialization, warning = warning};
		}
	}
	
	/// <summary>
	/// AllPublicFields is used for types whose state sits in fields, such as Vector2 or Quaternion.
	/// AllPublicProperties is used for components that expose state as properties. CustomMemberList
	/// narrows to named members, for example Transform keeps only localPosition, localRotation and
	/// localScale.
	/// </summary>
	public enum SerializationStrategy {
		AllPublicFields, AllPublicProperties, CustomMemberList
	}
	
	/// <summary>
	/// IgnoreType is paired in the table with a warning that particle emitters cannot be
	/// deserialized; AllMembers is the default for all other entries.
	/// </summary>
	public enum DeserializationStrategy {
		AllMembers, IgnoreType
	}
	
	/// <summary>
	/// Filled by a collection initializer, which calls Add for each pair when the class is first
	/// used. A repeated key would throw at that point and leave the class unusable, so each type
	/// may appear only once. Keys match by exact Type, so a type derived from, say, BoxCollider
	/// does not pick up the BoxCollider entry. Value types and components share this one table. The
	/// field is public and not readonly, so any code can add, replace or remove entries at run
	/// time.
	/// </summary>
	public static Dictionary<Type, SerializationInstruction> instructions = new Dictionary<Type, SerializationInstruction> {
		{typeof(Bounds), 				SerializationInstruction.CustomMemberList( new string[] {"center", "extents"})},
		{typeof(ClothSkinningCoefficient), 	SerializationInstruction.AllPublicFields()},
		{typeof(Color), 				SerializationInstruction.AllPublicFields()},
		{typeof(Color32),				SerializationInstruction.AllPublicFields()},
		{typeof(JointDrive), 			SerializationInstruction.AllPublicProperties()},
		{typeof(JointLimits), 			SerializationInstruction.AllPublicProperties()},
		{typeof(JointMotor), 			SerializationInstruction.AllPublicProperties()},
		{typeof(JointSpring), 			SerializationInstruction.AllPublicFields()},
		{typeof(LayerMask), 			SerializationInstruction.AllPublicProperties()},
		{typeof(Matrix4x4), 			SerializationInstruction.AllPublicFields()},
		{typeof(Plane), 				SerializationInstruction.CustomMemberList( new string[] {"distance", "normal"})},
		{typeof(Quaternion), 			SerializationInstruction.AllPublicFields()},
		{typeof(Rect), 					SerializationInstruction.CustomMemberList( new string[] {"x", "y", "width", "height"})},
		{typeof(SoftJointLimit), 		SerializationInstruction.CustomMemberList( new string[] {"bounciness", "damper", "limit", "spring"})},
		{typeof(WheelFrictionCurve), 	SerializationInstruction.AllPublicProperties()},
		{typeof(Vector2), 				SerializationInstruction.AllPublicFields()},
		{typeof(Vector3), 				SerializationInstruction.AllPublicFields()},
		{typeof(Vector4), 				SerializationInstruction.AllPublicFields()},
		
		{typeof(Animation), 			
			SerializationInstruction.CustomMemberList( new string[] {"clip", "playAutomatically", "wrapMode", "animatePhysics", "cullingType", "localBounds"})},
		{typeof(AudioChorusFilter),		SerializationInstruction.AllPublicProperties()},
		{typeof(AudioDistortionFilter), SerializationInstruction.AllPublicProperties()},
		{typeof(AudioEchoFilter), 		SerializationInstruction.AllPublicProperties()},
		{typeof(AudioHighPassFilter), 	SerializationInstruction.AllPublicProperties()},
		{typeof(AudioListener), 		SerializationInstruction.AllPublicProperties()},
		{typeof(AudioLowPassFilter), 	SerializationInstruction.AllPublicProperties()},
		{typeof(AudioReverbFilter), 	SerializationInstruction.AllPublicProperties()},
		{typeof(AudioReverbZone), 		SerializationInstruction.AllPublicProperties()},
		{typeof(AudioSource), 			
			SerializationInstruction.CustomMemberList( new string[] {"clip", "mute", "bypassEffects", "playOnAwake", "loop", "priority", "volume", "pitch", "panLevel", 
						  "pan", "spread", "dopplerLevel", "minDistance", "maxDistance", "rolloffMode" }, warning: "Custom rolloff curves cannot be serialized.")},
		{typeof(BoneWeight), 			SerializationInstruction.AllPublicProperties()},
		{typeof(BoxCollider), 			
			SerializationInstruction.CustomMemberList( new string[] {"attachedRigidbody", "isTrigger", "sharedMaterial", "center", "size"} )},
		{typeof(CapsuleCollider), 
			SerializationInstruction.CustomMemberList( new string[] {"attachedRigidbody", "isTrigger", "sharedMaterial", "center", "radius", "height", "direction"} )},
		{typeof(CharacterController),	
			SerializationInstruction.CustomMemberList( new string[] {"attachedRigidbody", "isTrigger", "sharedMaterial", "radius", "height", "center", "slopeLimit", "stepOffset"}, 
						 warning: "'Skin Width' and 'Min Move Distance' cannot be serialized.")},
		{typeof(CharacterJoint), 
			SerializationInstruction.CustomMemberList( new string[] {"connectedBody", "axis", "anchor", "breakForce", "breakTorque", "swingAxis", "lowTwistLimit", "highTwistLimit", "swing1Limit",
				"swing2Limit" } )},
		{typeof(ClothRenderer), 		SerializationInstruction.CustomMemberList( new string[] {"castShadows", "receiveShadows", "sharedMaterials", "pauseWhenNotVisible"} )},
		{typeof(ConfigurableJoint), 	SerializationInstruction.AllPublicProperties()},
		{typeof(ConstantForce), 		SerializationInstruction.AllPublicProperties()},
		{typeof(FixedJoint), 			SerializationInstruction.AllPublicProperties()},
		{typeof(GUILayer), 				SerializationInstruction.AllPublicProperties()},
		{typeof(GUIText), 				SerializationInstruction.AllPublicProperties()},
		{typeof(GUITexture), 			SerializationInstruction.AllPublicProperties()},
		{typeof(HingeJoint), 			SerializationInstruction.CustomMemberList( new string[] {"connectedBody", "axis", "anchor", "breakForce", "breakTorque", "motor", "limits", "spring",
						  "useMotor", "useLimits", "useSpring"} )},
		{typeof(InteractiveCloth), 		
			SerializationInstruction.CustomMemberList( new string[] {"bendingStiffness", "stretchingStiffness", "damping", "thickness", "externalAcceleration", "randomAcceleration", 
						  "useGravity", "selfCollision", "mesh", "friction", "density", "pressure", "collisionResponse", "tearFactor", "attachmentTearFactor", 
						  "attachmentResponse"}, warning: "The list of attached colliders cannot be serialized.")},
		{typeof(LensFlare), 			SerializationInstruction.AllPublicProperties()},
		{typeof(Light), 				
			SerializationInstruction.AllPublicProperties(warning: "'Shadow Resolution' and 'Halo' cannot be serialized.")},
		{typeof(LineRenderer), 			
			SerializationInstruction.CustomMemberList( new string[] {"castShadows", "receiveShadows", "sharedMaterials", "useWorldSpace"},
						 warning: "'Positions' and 'Parameters' cannot be serialized.")},
		{typeof(MeshCollider), 			
			SerializationInstruction.CustomMemberList( new string[] {"attachedRigidbody", "isTrigger", "sharedMaterial", "sharedMesh", "convex", "smoothSphereCollisions"} )},
		{typeof(MeshFilter), 			SerializationInstruction.CustomMemberList( new string[] {"sharedMesh"} )},
		{typeof(MeshRenderer), 			SerializationInstruction.CustomMemberList( new string[] {"castShadows", "receiveShadows", "sharedMaterials"} )},
		{typeof(OcclusionArea), 		SerializationInstruction.AllPublicProperties()},
		{typeof(ParticleAnimator), 		SerializationInstruction.AllPublicProperties()},
		{typeof(ParticleEmitter), 			
			SerializationInstruction.CustomMemberList( new string[] {"emit", "minSize", "maxSize", "minEnergy", "maxEnergy", "minEmission", "maxEmission", "emitterVelocityScale", 
						  "worldVelocity", "localVelocity", "rndVelocity", "useWorldSpace", "rndRotation", "angularVelocity", "rndAngularVelocity"}, 
						  warning: "Particle emitters cannot be deserialized. 'Tangent Velocity Scale', 'One Shot', 'Ellipsoid' and 'Min Emitter Range' cannot be serialized.",
						  deserialization: DeserializationStrategy.IgnoreType)},
		{typeof(ParticleRenderer), 		
			SerializationInstruction.CustomMemberList( new string[] {"castShadows", "receiveShadows", "sharedMaterials", "particleRenderMode", "lengthScale", "velocityScale", 
						  "cameraVelocityScale", "maxParticleSize", "uvAnimationXTile", "uvAnimationYTile", "uvAnimationCycles"})},
		{typeof(SkinnedCloth), 			
			SerializationInstruction.CustomMemberList( new string[] {"bendingStiffness", "stretchingStiffness", "damping", "thickness", "externalAcceleration", "randomAcceleration", 
						  "useGravity", "selfCollision", "coefficients", "worldVelocityScale", "worldAccelerationScale"}, 
						  warning: "The list of attached colliders cannot be serialized.")},
		{typeof(SkinnedMeshRenderer), 	SerializationInstruction.CustomMemberList( new string[] {"castShadows", "receiveShadows", "sharedMaterials", "quality", "sharedMesh", 
						  "updateWhenOffscreen", "localBounds"})},
		{typeof(SphereCollider), 		SerializationInstruction.CustomMemberList( new string[] {"attachedRigidbody", "isTrigger", "sharedMaterial", "center", "radius"} )},
		{typeof(SpringJoint), 			SerializationInstruction.AllPublicProperties()},
		{typeof(Terrain), 			
			SerializationInstruction.CustomMemberList( new string[] {"terrainData", "treeDistance", "treeBillboardDistance", "treeCrossFadeLength", "treeMaximumFullLODCount", 
						  "detailObjectDistance", "detailObjectDensity", "heightmapPixelError", "heightmapMaximumLOD", "basemapDistance", "lightmapIndex", "castShadows"},
						  warning: "Serialization and deserialization is untested.")},
		{typeof(TerrainCollider), 		SerializationInstruction.CustomMemberList( new string[] {"attachedRigidbody", "isTrigger", "sharedMaterial", "terrainData"} )},
		{typeof(TrailRenderer), 			
			SerializationInstruction.CustomMemberList( new string[] {"castShadows", "receiveShadows", "sharedMaterials", "time", "startWidth", "endWidth", "autodestruct"}, 
						  warning: "'Colors' and 'Min Vertex Distance' cannot be serialized.")},
		{typeof(Transform), 			SerializationInstruction.CustomMemberList( new string[] {"localPosition", "localRotation", "localScale"} )},
		{typeof(Tree), 					SerializationInstruction.AllPublicProperties()},
		{typeof(NetworkView), 			SerializationInstruction.CustomMemberList( new string[] {"observed", "stateSynchronization"} )},
		{typeof(Projector), 			
			SerializationInstruction.CustomMemberList( new string[] {"nearClipPlane", "farClipPlane", "fieldOfView", "aspectRatio", "orthographic", "orthographicSize", 
						  "ignoreLayers", "material"} )},
		{typeof(Rigidbody), 			
			SerializationInstruction.CustomMemberList( new string[] {"mass", "drag", "angularDrag", "isKinematic", "useGravity", "interpolation", "collisionDetectionMode", 
						  "constraints"} )},
		{typeof(Skybox), 				SerializationInstruction.AllPublicProperties()},
		{typeof(TextMesh), 				SerializationInstruction.AllPublicProperties()},
		{typeof(WheelCollider), 			
			SerializationInstruction.CustomMemberList( new string[] {"attachedRigidbody", "isTrigger", "sharedMaterial", "center", "radius", "suspensionDistance", 
						  "suspensionSpring", "mass", "forwardFriction", "sidewaysFriction"} )}
	};
}
