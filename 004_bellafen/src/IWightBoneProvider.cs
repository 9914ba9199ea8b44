using UnityEngine;

/// <summary>
/// Gives the transform of a named bone of a wight (see BoneHelper).
/// </summary>
public interface IWightBoneProvider {
	Transform GetBone(WightBone type);
	Transform GetBone(WightBone type, bool warnMissing);
}
