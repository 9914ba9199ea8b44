using UnityEngine;

/// <summary>
/// Something another object made (a sting shot by a creature); tells its maker.
/// </summary>
public interface IWasCreated
{
	GameObject GetCreator();
}
