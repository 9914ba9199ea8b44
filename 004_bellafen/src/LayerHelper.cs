using UnityEngine;

/// <summary>
/// A system that manages the collider layers of a character.
/// </summary>
public class LayerHelper : WightHelper
{
	private int _defaultCollisionMask = 0;
	private bool _defaultActionMaskSet = false;
	/// <summary>
	/// -1 matches no valid layer, so the first read always computes the mask.
	/// </summary>
	private int _defaultCollisionMaskLayer = -1;

	protected string[] noActionLayers = new [] {
		"NoCollision"
	};
	private int _defaultActionMask = -1;


	//-----
	// Implementation
	//-----

	/// <summary>
	/// Get the default collision layer mask for this character.
	/// </summary>
	public int DefaultCollisionMask {
		get {
			// Cached per layer; moving the character to another layer recomputes on next read.
			if (_defaultCollisionMaskLayer != Core.gameObject.layer)
			{
				_defaultCollisionMask = (int)Core.gameObject.DefaultLayerMask();
				_defaultCollisionMaskLayer = Core.gameObject.layer;
			}
			return _defaultCollisionMask;
		}
	}

	/// <summary>
	/// Return the default layer mask for action colliders.
	/// </summary>
	public int DefaultActionMask {
		get {
			if (!_defaultActionMaskSet)
			{
				_defaultActionMaskSet = true;
				// int.MaxValue has every bit but bit 31 set, so layer 31 is never in this mask.
				_defaultActionMask = int.MaxValue;
				foreach (string layer in noActionLayers)
				{
					int li = LayerMask.NameToLayer(layer);
					// Layer names missing from the project are skipped.
					if (li < 0)
						continue;

					// Masking the index with 0x1F keeps the shift within 0 to 31.
					_defaultActionMask &= ~(1 << (li & 0x1F));
				}
			}
			return _defaultActionMask;
		}
	}
}
