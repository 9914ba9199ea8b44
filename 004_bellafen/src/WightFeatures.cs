/// <summary>
/// Names the feature switches as string constants and gathers all seven, in declaration order, in
/// the Features array so they can be enumerated.
/// </summary>
public static class WightFeatures {
	
	public const string AWAKE = "Awake";
	public const string CONSCIOUS = "Conscious";
	public const string LOOKAT = "LookAt";
	public const string LOOKAT_NO_TARGET_FORWARD = "LookAtNoTargetForward";
	public const string HEAD = "Head";
	public const string EYES = "Eyes";
	public const string HEAD_COLLISIONS = "HeadCollisions";

	public static readonly string[] Features = new string[] {
		AWAKE,
		CONSCIOUS,
		LOOKAT,
		LOOKAT_NO_TARGET_FORWARD,
		HEAD,
		EYES,
		HEAD_COLLISIONS
	};
}
