// Stand-in for the Unity engine: Input, reading key, button and axis states that the start and
// the tests set through Press, Release and SetAxis.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode> ();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode> ();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode> ();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float> ();
		static readonly HashSet<string> buttonsHeld = new HashSet<string> ();
		static readonly HashSet<string> buttonsDown = new HashSet<string> ();

		/// The joysticks that are plugged in.
		public static readonly List<string> Joysticks = new List<string> ();

		/// <summary>
		/// The setter lets tests move the mouse; Unity's mousePosition can only be read.
		/// </summary>
		public static Vector3 mousePosition { get; set; }

		public static string inputString { get; private set; }

		internal static void Reset ()
		{
			held.Clear ();
			down.Clear ();
			up.Clear ();
			axes.Clear ();
			buttonsHeld.Clear ();
			buttonsDown.Clear ();
			Joysticks.Clear ();
			inputString = "";
		}

		/// Presses a key: held from now, down for this frame.
		public static void Press (KeyCode key)
		{
			if (held.Add (key))
				down.Add (key);
			if (key >= KeyCode.Space && key <= KeyCode.Z)
				inputString += (char)key;
		}

		public static void Release (KeyCode key)
		{
			if (held.Remove (key))
				up.Add (key);
		}

		public static void PressButton (string name)
		{
			if (buttonsHeld.Add (name))
				buttonsDown.Add (name);
		}

		public static void ReleaseButton (string name) { buttonsHeld.Remove (name); }

		public static void SetAxis (string name, float value) { axes[name] = value; }

		internal static void EndFrame ()
		{
			down.Clear ();
			up.Clear ();
			buttonsDown.Clear ();
			inputString = "";
		}

		public static KeyCode KeyOfName (string name)
		{
			foreach (KeyCode key in Enum.GetValues (typeof(KeyCode)))
				if (NameOf (key) == name)
					return key;
			throw new ArgumentException ("Input Key named: " + name + " is unknown");
		}

		public static string NameOf (KeyCode key)
		{
			var s = key.ToString ();
			if (s.StartsWith ("Alpha"))
				return s.Substring (5);
			if (s.StartsWith ("Keypad") && s.Length == 7)
				return "[" + s.Substring (6) + "]";
			if (s.EndsWith ("Arrow"))
				return s.Substring (0, s.Length - 5).ToLowerInvariant ();
			if (s.StartsWith ("Joystick")) {
				var parts = s.Substring (8).Split (new[] { "Button" }, StringSplitOptions.None);
				return "joystick " + (parts[0] == "" ? "" : parts[0] + " ") + "button " + parts[1];
			}
			foreach (var side in new[] { "Left", "Right" })
				if (s.StartsWith (side) && s.Length > side.Length)
					return side.ToLowerInvariant () + " " + s.Substring (side.Length).ToLowerInvariant ();
			return s.ToLowerInvariant ();
		}

		public static bool GetKey (KeyCode key) { return held.Contains (key); }
		public static bool GetKey (string name) { return GetKey (KeyOfName (name)); }
		public static bool GetKeyDown (KeyCode key) { return down.Contains (key); }
		public static bool GetKeyDown (string name) { return GetKeyDown (KeyOfName (name)); }
		public static bool GetKeyUp (KeyCode key) { return up.Contains (key); }
		public static bool GetKeyUp (string name) { return GetKeyUp (KeyOfName (name)); }

		public static bool anyKey { get { return held.Count > 0 || buttonsHeld.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0 || buttonsDown.Count > 0; } }

		/// <summary>
		/// An unknown button name gives false here; Unity throws an ArgumentException for a button
		/// not set up in the input settings.
		/// </summary>
		public static bool GetButton (string name) { return buttonsHeld.Contains (name); }
		public static bool GetButtonDown (string name) { return buttonsDown.Contains (name); }

		/// <summary>
		/// An axis never set gives 0 here, where Unity throws an ArgumentException for an axis not
		/// set up. The value is exactly what SetAxis stored, with none of Unity's smoothing, so
		/// GetAxisRaw returns the same number.
		/// </summary>
		public static float GetAxis (string name)
		{
			float value;
			return axes.TryGetValue (name, out value) ? value : 0f;
		}

		public static float GetAxisRaw (string name) { return GetAxis (name); }

		public static bool GetMouseButton (int button) { return GetKey (KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown (int button) { return GetKeyDown (KeyCode.Mouse0 + button); }

		public static string[] GetJoystickNames () { return Joysticks.ToArray (); }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim, DoubleQuote, Hash, Dollar, Ampersand = 38, Quote, LeftParen, RightParen, Asterisk, Plus, Comma, Minus, Period, Slash,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon, Semicolon, Less, Equals, Greater, Question, At,
		LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand, LeftCommand, LeftWindows, RightWindows, AltGr, Help, Print, SysReq, Break, Menu,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
		Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
		Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19,
		Joystick2Button0, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4, Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9,
		Joystick2Button10, Joystick2Button11, Joystick2Button12, Joystick2Button13, Joystick2Button14, Joystick2Button15, Joystick2Button16, Joystick2Button17, Joystick2Button18, Joystick2Button19
	}
}
