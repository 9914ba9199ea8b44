/*
 * Parameterless property attribute whose uses are kept only in builds that define UNITY_EDITOR.
 */
using System.Diagnostics;
using UnityEngine;

[Conditional("UNITY_EDITOR")]
public class EnumMaskAttribute : PropertyAttribute
{
	public EnumMaskAttribute()
	{
	}
}
