using UnityEngine;

/// <summary>
/// A component that takes hurt. Hurt.Apply hands a hurt to every IHurt of the target object.
/// </summary>
public interface IHurt
{
	HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType type);
}
