using System;
using System.Collections.Generic;

using UnityEngine;

namespace bellafen.Input {

/// <summary>
/// Inputs of Unity's Input class, read by <see cref="UnityInputSource"/>.
/// 
/// Keys and joystick buttons are named as Unity names them ("up", "return", "left shift",
/// "joystick button 0", "joystick 1 button 0"). Joystick axes are linear inputs named
/// "joystick axis 1" (any joystick) or "joystick 1 axis 1", which must be set up under those names
/// in Unity's input manager.
/// </summary>
public static class UnityInput {
    
    /// <summary>Name of the source, see <see cref="SwitchInput.source"/>.</summary>
    public const string SourceName = "Unity";
    
    /// <summary>Number of joystick axes listed for remapping.</summary>
    public const int JoyAxisCount = 10;
    
    public static readonly SwitchInput LeftArrow = FromKeyCode(KeyCode.LeftArrow);
    public static readonly SwitchInput RightArrow = FromKeyCode(KeyCode.RightArrow);
    public static readonly SwitchInput UpArrow = FromKeyCode(KeyCode.UpArrow);
    public static readonly SwitchInput DownArrow = FromKeyCode(KeyCode.DownArrow);
    public static readonly SwitchInput C = FromKeyCode(KeyCode.C);
    public static readonly SwitchInput X = FromKeyCode(KeyCode.X);
    public static readonly SwitchInput Escape = FromKeyCode(KeyCode.Escape);
    public static readonly SwitchInput Return = FromKeyCode(KeyCode.Return);
    public static readonly SwitchInput KeypadEnter = FromKeyCode(KeyCode.KeypadEnter);
    
    /// <summary>Input for a key.</summary>
    public static SwitchInput FromKeyCode(KeyCode key) {
        return new SwitchInput(SourceName, UnityEngine.Input.NameOf(key));
    }
    
    /// <summary>Input for a joystick button; joystick 0 is any joystick.</summary>
    public static SwitchInput JoyButton(int joystick, int button) {
        return new SwitchInput(SourceName, JoyName(joystick) + "button " + button);
    }
    
    /// <summary>Linear input for a joystick axis (from 1); joystick 0 is any joystick.</summary>
    public static SwitchInput JoyAxis(int joystick, int axis) {
        return new SwitchInput(SourceName, JoyName(joystick) + "axis " + axis, true);
    }
    
    static string JoyName(int joystick) {
        return joystick == 0 ? "joystick " : "joystick " + joystick + " ";
    }
    
    /// <summary>True for joystick buttons and axes.</summary>
    public static bool IsJoystick(this SwitchInput input) {
        return input.source == SourceName && input.name != null && input.name.StartsWith("joystick");
    }
    
    /// <summary>True for mouse buttons.</summary>
    public static bool IsMouse(this SwitchInput input) {
        return input.source == SourceName && input.name != null && input.name.StartsWith("mouse");
    }
    
    /// <summary>Remapping validator that allows keyboard keys only.</summary>
    public static Remapping.Validator AllowKeyboard() {
        return (input) => { return input.source == SourceName && !input.IsJoystick() && !input.IsMouse(); };
    }
    
    /// <summary>Remapping validator that allows joystick buttons and axes only.</summary>
    public static Remapping.Validator AllowJoystick() {
        return (input) => { return input.IsJoystick(); };
    }
    
    /// <summary>All keys and buttons by name.</summary>
    internal static Dictionary<string, KeyCode> KeysByName {
        get {
            if (keysByName == null) {
                keysByName = new Dictionary<string, KeyCode>();
                foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) {
                    if (key != KeyCode.None) keysByName[UnityEngine.Input.NameOf(key)] = key;
                }
            }
            return keysByName;
        }
    }
    static Dictionary<string, KeyCode> keysByName;
}

}
