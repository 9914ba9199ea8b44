using UnityEngine;

/// <summary>
/// A vertical line at its x position that a wight may not teleport across (see TeleportAction).
/// With onlyWhenCarrying it holds only a wight that carries the player.
/// </summary>
public class TeleportBorder : MonoBehaviour
{
	public bool onlyWhenCarrying = false;

	public bool CanTeleport(WightCore core, Vector3 position, bool carried)
	{
		if (onlyWhenCarrying && !carried)
		{
			return true;
		}
		float x = transform.position.x;
		return (core.transform.position.x < x) == (position.x < x);
	}
}
