using UnityEngine;

/// <summary>
/// Runs only while its renderer is seen by a camera: the component is enabled when it becomes
/// visible and disabled when it becomes invisible.
/// </summary>
public class VisibleMonoBehaviour : MonoBehaviour
{
	protected virtual void OnBecameVisible() {
		enabled = true;
	}

	protected virtual void OnBecameInvisible() {
		enabled = false;
	}
}
