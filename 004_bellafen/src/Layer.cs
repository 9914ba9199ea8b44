using UnityEngine;

/// <summary>
/// Unity's built-in layers. The project's own layers (8 to 31) are set by number in the scenes and
/// in code.
/// </summary>
public enum Layer {
	Default = 0,
	TransparentFX = 1,
	IgnoreRaycast = 2,
	Water = 4,
	UI = 5
}

public static class LayerExtensions {
	/// <summary>The layers that the object's layer collides with, per the physics settings.</summary>
	public static LayerMask DefaultLayerMask(this GameObject target) {
		return target.layer.DefaultLayerMask();
	}

	/// <summary>The layers that layer collides with, per the physics settings.</summary>
	public static LayerMask DefaultLayerMask(this int layer) {
		int mask = 0;
		for (int i = 0; i < 32; i++) {
			if (!Physics.GetIgnoreLayerCollision(layer, i))
				mask |= 1 << i;
		}
		return mask;
	}
}
