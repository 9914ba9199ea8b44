using UnityEngine;

/// <summary>
/// A system that controls how character controls respond.
/// </summary>
public class ControlHelper : WightHelper
{
	// The helper can be turned off
	public bool enabled = true;
}
