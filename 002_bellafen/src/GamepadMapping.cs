using UnityEngine;
using System.Text.RegularExpressions;
using bellafen.Input;

public class GamepadMapping : ScriptableObject
{
	/// <summary>
	/// Name of the gamepad
	/// </summary>
	public string gamepadName;

	/// <summary>
	/// Strings to match for gamepad identification.
	/// </summary>
	public Match[] matches;

	/// <summary>
	/// Input matches to default actions.
	/// </summary>
	public Mapping[] mappings;

	/// <summary>
	/// Names that can replace keywords for gamepads.
	/// </summary>
	public DisplayName[] displayNames;

	#region Platform

	/// <summary>
	/// Platforms to support input on, mainly used for axis/button differences.
	/// </summary>
	[System.Flags]
	public enum Platform
	{
		/// <summary>
		/// Values are bit flags so one Match can cover several platforms, e.g. Mac | Windows = 6.
		/// </summary>
		None = 0,
		Mac = 2, // OSXPlayer or OSXEditor
		Windows = 4, // WindowsEditor or WindowsPlayer
		Linux = 8, // LinuxPlayer
		PS4 = 16, // PS4
	};

	/// <summary>
	/// Convert Unity's RuntimePlatform to GamepadMapping platform.
	/// </summary>
	static public Platform RuntimePlatformToPlatform (RuntimePlatform input)
	{
		// Web players are folded into their desktop platform; any platform not listed gives None.
		switch (input) {
		case RuntimePlatform.WindowsEditor:
		case RuntimePlatform.WindowsPlayer:
		case RuntimePlatform.WindowsWebPlayer:
			return Platform.Windows;

		case RuntimePlatform.LinuxPlayer:
			return Platform.Linux;

		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXWebPlayer:
			return Platform.Mac;

		default:
			return Platform.None;
		}
	}

	#endregion

	#region Mappings

	/// <summary>
	/// Mapping between raw inputs and InputManager input actions.
	/// </summary>
	[System.Serializable]
	public struct Mapping
	{
		public InputType type;
		public int number;
		public string action;

		public bool Equals (Mapping other)
		{
			return
				type == other.type &&
				number == other.number &&
				action == other.action;
		}

		/// <summary>
		/// Type None, or any other value, yields Switch.NullInput so the output still gets a valid
		/// input.
		/// </summary>
		public SwitchInput ToSwitchInput (int joystickNumber = 0)
		{
			if (type == InputType.Button) {
				return UnityInput.JoyButton(joystickNumber, number);
			}
			if (type == InputType.AxisNegative) {
				return UnityInput.JoyAxis(joystickNumber, number).Negative();
			}
			if (type == InputType.AxisPositive) {
				return UnityInput.JoyAxis(joystickNumber, number).Positive();
			}
			return Switch.NullInput;
		}
	}

	/// <summary>
	/// Type of an input.
	/// </summary>
	public enum InputType
	{
		None,
		AxisPositive,
		AxisNegative,
		Button,
	}

	/// <summary>
	/// Substitute display name for an action.
	/// </summary>
	[System.Serializable]
	public struct DisplayName
	{
		public string genericAction;
		public string displayName;
	}

	#endregion

	#region Matches

	/// <summary>
	/// A name and platform to match when determining the preset to use.
	/// </summary>
	[System.Serializable]
	public struct Match
	{
		/// <summary>
		/// Platform(s) to apply this match for.
		/// </summary>
		public Platform platform;
		/// <summary>
		/// The name as reported by Unity.
		/// </summary>
		public string name;
		/// <summary>
		/// Is the name a regex (or a static string)
		/// </summary>
		public bool isRegex;
	}

	/// <summary>
	/// Check if a given name and platform matche this preste.
	/// </summary>
	public bool IsMatch (string name, Platform platform)
	{
		foreach (var match in matches) {
			// Every bit of the requested platform must be set in the match; with platform None (0)
			// every match passes.
			if ((match.platform & platform) != platform) {
				continue;
			}

			// A regex that fails still falls through to the exact, case-insensitive comparison
			// below.
			if (match.isRegex && Regex.IsMatch(name, match.name, RegexOptions.IgnoreCase)) {
				return true;
			}
			if (name.EqualsIgnoreCase(match.name))	{
				return true;
			}
		}

		return false;
	}

	#endregion
}
