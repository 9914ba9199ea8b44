/*
 * On Awake, turns off collisions permanently between every pair of listed objects, visiting each
 * unordered pair once and skipping null entries.
 */
using UnityEngine;

public class IgnoreCollisionBetween : MonoBehaviour
{
	public GameObject[] targets;

	protected void Awake()
	{
		for (int i = 0; i < targets.Length - 1; i++)
		{
			for (int j = i + 1; j < targets.Length; j++)
			{
				if (targets[i] != null && targets[j] != null)
				{
					IgnoreCollision.For(targets[i], targets[j], Mathf.Infinity);
				}
			}
		}
	}
}
