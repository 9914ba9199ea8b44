/// <summary>
/// Returns 1 or -1 at random, using Unity's random value.
/// </summary>
public static class MathExtensions {
	
	public static int RandomSign {
		get {
			return UnityEngine.Random.value > 0.5f ? 1 : -1;
		}
	}
}
