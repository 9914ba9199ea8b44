using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A platform that wights jump through from below and stand on from above (see
/// OneSidedPlatformBehavior, which decides when a wight's collisions with it are ignored).
/// </summary>
public class OneSidedPlatform : MonoBehaviour
{
	public bool enableJumpDown = true;

	protected static List<OneSidedPlatform> platforms = new List<OneSidedPlatform>();

	protected Collider[] colliders;

	protected void Awake()
	{
		colliders = GetComponentsInChildren<Collider>();
	}

	protected void OnEnable()
	{
		platforms.Add(this);
	}

	protected void OnDisable()
	{
		platforms.Remove(this);
	}

	/// <summary>
	/// The platforms whose colliders reach into the horizontal span from minX to maxX.
	/// </summary>
	public static IEnumerable<OneSidedPlatform> FindPlatforms(float minX, float maxX)
	{
		foreach (OneSidedPlatform platform in platforms.ToArray())
		{
			foreach (Collider c in platform.colliders)
			{
				if (c.bounds.max.x >= minX && c.bounds.min.x <= maxX)
				{
					yield return platform;
					break;
				}
			}
		}
	}

	/// <summary>
	/// The platform the object belongs to, or null.
	/// </summary>
	public static OneSidedPlatform GetPlatform(GameObject go)
	{
		if (go == null)
		{
			return null;
		}
		return go.GetComponentInParent<OneSidedPlatform>();
	}

	/// <summary>
	/// 1 when the position is on or above the platform's top, -1 when below it (the platform is
	/// above the position).
	/// </summary>
	public int PositionOf(Vector3 position)
	{
		float top = float.NegativeInfinity;
		foreach (Collider c in colliders)
		{
			top = Mathf.Max(top, c.bounds.max.y);
		}
		return position.y >= top ? 1 : -1;
	}

	public bool ContainsCollider(Collider collider)
	{
		return System.Array.IndexOf(colliders, collider) >= 0;
	}

	public void SetIgnoreCollisions(Identity identity, bool ignore)
	{
		if (identity == null)
		{
			return;
		}
		foreach (Collider other in identity.Colliders)
		{
			foreach (Collider c in colliders)
			{
				Physics.IgnoreCollision(c, other, ignore);
			}
		}
	}
}
