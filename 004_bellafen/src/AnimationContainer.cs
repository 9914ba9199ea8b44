using UnityEngine;

/// <summary>
/// Holds animation clips in the scene that WightAnimation looks up by name when a wight's own
/// Animation lacks them.
/// </summary>
public class AnimationContainer : MonoBehaviour
{
	public AnimationClip[] clips;
}
