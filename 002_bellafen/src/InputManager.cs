/*
 * Registers keyboard and gamepad outputs on the shared Switch.Board and offers helpers that read
 * them. The first Awake tunes the board, adds fixed keyboard outputs, then picks a gamepad preset
 * by matching connected joystick names for the current platform, falling back to defaultPreset.
 * Assigning CurrentPreset removes the old gamepad outputs and adds outputs for the new preset's
 * mappings. Each Update sets InputType from the first active output in the Walk group, which
 * raises OnInputTypeChange. ReplaceInputNames uses InputType to choose keyboard or gamepad display
 * names for text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using bellafen.Input;

public class InputManager : MonoBehaviour
{
	public const string Walk = "Walk";
	public const string WalkLeft = "WalkLeft";
	public const string WalkRight = "WalkRight";
	public const string Jump = "Jump";
	public const string PickupUse = "PickupUse";
	public const string DropShove = "DropShove";
	public const string MenuToggle = "MenuToggle";
	public const string MenuSelect = "MenuSelect";
	public const string MenuLeft = "MenuLeft";
	public const string MenuRight = "MenuRight";
	public const string MenuUp = "MenuUp";
	public const string MenuDown = "MenuDown";
	public const string Keyboard = "Keyboard";
	public const string Gamepad = "Gamepad";
	/// <summary>
	/// Walk, WalkLeft and WalkRight have no entry here.
	/// </summary>
	public static readonly Dictionary<InputName, string> inputNames = new Dictionary<InputName, string> () {
		{ InputName.Jump, InputManager.Jump },
		{ InputName.PickupUse, InputManager.PickupUse },
		{ InputName.DropShove, InputManager.DropShove },
		{ InputName.MenuToggle, InputManager.MenuToggle },
		{ InputName.MenuSelect, InputManager.MenuSelect },
		{ InputName.MenuLeft, InputManager.MenuLeft },
		{ InputName.MenuRight, InputManager.MenuRight },
		{ InputName.MenuUp, InputManager.MenuUp },
		{ InputName.MenuDown, InputManager.MenuDown },
	};

	/// <summary>
	/// UnloadPreset walks this list to remove gamepad outputs, so an action left out of it keeps
	/// its gamepad outputs across preset changes. WalkLeft and WalkRight are not needed because
	/// LoadPreset registers their pairs under Walk.
	/// </summary>
	public static readonly string[] AllInputs = new string[] {
		InputManager.Walk,
		InputManager.Jump,
		InputManager.PickupUse,
		InputManager.DropShove,
		InputManager.MenuUp,
		InputManager.MenuRight,
		InputManager.MenuDown,
		InputManager.MenuLeft,
		InputManager.MenuToggle,
		InputManager.MenuSelect,
	};

	// ------ Presets ------

	static private GamepadMapping _currentPreset = null;
	static public GamepadMapping CurrentPreset {
		get {
			return _currentPreset;
		}
		set {
			// Assigning the current preset again does nothing, so its outputs are not removed and
			// then added a second time.
			if (_currentPreset == value) {
				return;
			}

			// The old outputs are removed before the new preset loads. Assigning null only
			// unloads.
			if (_currentPreset != null) {
				UnloadPreset();
			}

			_currentPreset = value;

			if (_currentPreset != null) {
				LoadPreset(_currentPreset);
			}
		}
	}

	public GamepadMapping defaultPreset;
	public GamepadMapping[] presets;

	/// <summary>
	/// Runs two passes over the mappings, sharing one counts table so output ids stay unique per
	/// action. The first pass pairs WalkLeft and WalkRight in order into Walk LinearOutputs. For
	/// example, mappings WalkLeft, WalkRight, WalkLeft, WalkRight give GamepadWalk and
	/// GamepadWalkSecondary. An unpaired side left at the end adds nothing. The second pass adds a
	/// BinaryOutput for every other mapping.
	/// </summary>
	static private void LoadPreset (GamepadMapping preset)
	{
		// Separate walk left and right
		GamepadMapping.Mapping walkLeft = new GamepadMapping.Mapping();
		GamepadMapping.Mapping walkRight = new GamepadMapping.Mapping();

		// Unique naming of outputs
		var counts = new Dictionary<string, int>();

		foreach (var mapping in preset.mappings) {
			
			if (mapping.action == WalkLeft) {
				walkLeft = mapping;

			} else if (mapping.action == WalkRight) {
				walkRight = mapping;
			}

			// A default Mapping has a null action, so this is true only once both sides have been
			// seen since the last pair was added.
			if (walkLeft.action != null && walkRight.action != null) {
				Switch.Board.Add(
					new LinearOutput(
						Walk,
						Gamepad,
						"GamepadWalk" + OutputIdSuffix(Walk, counts),
						walkLeft.ToSwitchInput(0),
						walkRight.ToSwitchInput(0)
					)
				);
				// Clears both holders so the next pair starts fresh.
				walkLeft = walkRight = new GamepadMapping.Mapping();
			}
		}

		foreach (var mapping in preset.mappings) {
			if (mapping.action == WalkLeft || mapping.action == WalkRight) {
				continue;
			}

			Switch.Board.Add(
				new BinaryOutput(
					mapping.action,
					Gamepad,
					mapping.action + OutputIdSuffix(mapping.action, counts),
					mapping.ToSwitchInput(0)
				)
			);
		}
	}

	/// <summary>
	/// Removes every Gamepad-category output for each action in AllInputs, whether or not a preset
	/// added it.
	/// </summary>
	static private void UnloadPreset ()
	{
		foreach (var input in AllInputs) {
			var outputs = Switch.Board.GetOutputs(input, Gamepad);
			foreach (var output in outputs) {
				Switch.Board.Remove(output);
			}
		}
	}

	/// <summary>
	/// Counts calls per name. The first call returns an empty suffix, the second to fifth return
	/// Secondary to Quinary, and later calls return n plus the count. For example, a third Jump
	/// mapping gets the id JumpTertiary. TryGetValue leaves count at 0 for a new name.
	/// </summary>
	static private string OutputIdSuffix (string name, Dictionary<string, int> counts)
	{
		int count;
		counts.TryGetValue(name, out count);
		counts[name] = ++count;

		if (count == 1) {
			return string.Empty;
		} else if (count == 2) {
			return "Secondary";
		} else if (count == 3) {
			return "Tertiary";
		} else if (count == 4) {
			return "Quaternary";
		} else if (count == 5) {
			return "Quinary";
		} else {
			return "n" + count;
		}
	}

	// ------ GetAnyKey ------

	static public bool AnyKey ()
	{
		// The loop does not stop at the first true output, so GetValue is called on every output
		// on the board.
		bool result = false;
		foreach (IOutput<bool> output in Switch.Board) {
			if (output.GetValue()) {
				result = true;
			}
		}
		
		return result;
	}

	static public bool AnyKeyDown ()
	{
		bool result = false;
		foreach (IOutput<bool> output in Switch.Board) {
			// Same scan as AnyKey, but each output is queried with the IgnoreRaw and
			// NoInitialDelay options.
			if (output.GetValue(OutputOptions.IgnoreRaw | OutputOptions.NoInitialDelay)) {
				result = true;
			}
		}
		
		return result;
	}

	// ------ Input Type ------

	/// <summary>
	/// Last input that was sent.
	/// </summary>
	/// <remarks>
	/// Input types should be distinguishable enough that a continuously
	/// gamepad or mouse axis reading should not overpower keyboard inputs.
	/// </remarks>
	static private string _inputType;
	static public string InputType {
		get {
			return _inputType;
		}
		set {
			// The event fires only when the value actually changes, and it passes the new value.
			if (value == _inputType) {
				return;
			}

			_inputType = value;
			if (OnInputTypeChange != null)
				OnInputTypeChange(_inputType);
		}
	}
	static public event Action<string> OnInputTypeChange;

	/// <summary>
	/// Builds a fresh map from action to translated key name, using the first keyboard output for
	/// Walk, Jump, PickupUse and DropShove.
	/// </summary>
	static public Dictionary<string, string> KeyboardInputNames {
		get {
			var input = new Dictionary<string, string>();
			var walk = Switch.Board.GetOutputs(Walk, Keyboard).FirstOrDefault();
			var jump = Switch.Board.GetOutputs(Jump, Keyboard).FirstOrDefault();

			// Unmodified walk keys are shown as one phrase. Rebound keys are listed as left, right
			// and then Jump's first input.
			if (!walk.IsUserModified) {
				input[Walk] = "arrow keys".Translate();
			} else {
				string left = walk.GetInput(0).name;
				string right = walk.GetInput(1).name;
				string down = jump.GetInput(0).name;
				input[Walk] = string.Format("{0}, {1} & {2}",
					left.Translate(),
					right.Translate(),
					down.Translate()
				);
			}

			input[Jump] = jump.GetInput(0).name.Translate();
			input[PickupUse] = Switch.Board.GetOutputs(PickupUse, Keyboard).FirstOrDefault().GetInput(0).name.Translate();
			input[DropShove] = Switch.Board.GetOutputs(DropShove, Keyboard).FirstOrDefault().GetInput(0).name.Translate();

			return input;
		}
	}

	/// <summary>
	/// Starts from the preset's display names, lowercased and then translated. Each of the four
	/// actions is then overwritten with its bound input names when the user modified that output or
	/// the preset gave no name, so preset names are used only for unchanged bindings.
	/// </summary>
	static public Dictionary<string, string> GamepadInputNames {
		get {
			var input = new Dictionary<string, string>();
			
			if (CurrentPreset != null) {
				foreach (var display in CurrentPreset.displayNames) {
					input[display.genericAction] = display.displayName.ToLower().Translate();
				}
			}

			var walk = Switch.Board.GetOutputs(Walk, Gamepad).FirstOrDefault();
			if (walk.IsUserModified || !input.ContainsKey(Walk)) {
				input[Walk] = string.Format("{0} & {1}",
					TranslateInput(walk.GetInput(0)),
					TranslateInput(walk.GetInput(1))
				);
			}
			
			var jump = Switch.Board.GetOutputs(Jump, Gamepad).FirstOrDefault();
			if (jump.IsUserModified || !input.ContainsKey(Jump)) {
				input[Jump] = TranslateInput(jump.GetInput(0));
			}
			var pickupUse = Switch.Board.GetOutputs(PickupUse, Gamepad).FirstOrDefault();
			if (pickupUse.IsUserModified || !input.ContainsKey(PickupUse)) {
				input[PickupUse] = TranslateInput(pickupUse.GetInput(0));
			}
			var dropShove = Switch.Board.GetOutputs(DropShove, Gamepad).FirstOrDefault();
			if (dropShove.IsUserModified || !input.ContainsKey(DropShove)) {
				input[DropShove] = TranslateInput(dropShove.GetInput(0));
			}

			return input;
		}
	}

	/// <summary>
	/// For joystick inputs, only the words joystick, axis and button are translated, so the numbers
	/// in the name stay as they are. Other names are translated whole.
	/// </summary>
	static private string TranslateInput (SwitchInput input)
	{
		string name = input.name;
		if (input.IsJoystick()) {
			name = name.Replace("joystick", "joystick".Translate());
			name = name.Replace("axis", "axis".Translate());
			name = name.Replace("button", "button".Translate());
		} else {
			name = name.Translate();
		}

		return name;
	}

	static public string ReplaceInputNames (string input)
	{
		// Null or empty text returns null.
		if (input.IsNullOrEmpty()) return null;

		// Any InputType other than Gamepad, including null before any input, uses the keyboard
		// names. The names are keyed by action, and braces are passed as delimiters.
		if (InputType == Gamepad) {
			return input.Replace(GamepadInputNames, "{", "}");
		} else {
			return input.Replace(KeyboardInputNames, "{", "}");
		}
	}

	// ------ Setup ------

	protected static bool initialized;

	protected void Awake ()
	{
		// The flag is static, so only the first InputManager's Awake sets up the board, and only
		// that instance's presets and defaultPreset are used.
		if (!initialized) {
			// One-time initializations
			initialized = true;

			Switch.Board.BoardVersion = 2;
			Switch.Board.DeadZone = 0.2f;
			Switch.Board.Sensitivity = float.PositiveInfinity;
			Switch.Board.Gravity = float.PositiveInfinity;

			// MenuSelect gets two outputs, one for keypad Enter and one for Return. The arrow keys
			// drive both the movement outputs and the menu outputs.
			Switch.Board.Add(
				// Keyboard
				new LinearOutput(Walk, Keyboard, "KeyboardWalk", UnityInput.LeftArrow, UnityInput.RightArrow),
				new BinaryOutput(Jump, Keyboard, "KeyboardJump", UnityInput.UpArrow),
				new BinaryOutput(PickupUse, Keyboard, "KeyboardPickupUse", UnityInput.C),
				new BinaryOutput(DropShove, Keyboard, "KeyboardDropShove", UnityInput.X),
				new BinaryOutput(MenuToggle, Keyboard, "KeyboardMenuToggle", UnityInput.Escape),
				new BinaryOutput(MenuSelect, Keyboard, "KeyboardMenuSelectEnter", UnityInput.KeypadEnter),
				new BinaryOutput(MenuSelect, Keyboard, "KeyboardMenuSelectReturn", UnityInput.Return),
				new BinaryOutput(MenuLeft, Keyboard, "KeyboardMenuLeft", UnityInput.LeftArrow),
				new BinaryOutput(MenuRight, Keyboard, "KeyboardMenuRight", UnityInput.RightArrow),
				new BinaryOutput(MenuUp, Keyboard, "KeyboardMenuUp", UnityInput.UpArrow),
				new BinaryOutput(MenuDown, Keyboard, "KeyboardMenuDown", UnityInput.DownArrow)
			);
		
			GamepadMapping preset = null;
		
			// Search for gamepad preset
			string[] gamepads = UnityEngine.Input.GetJoystickNames();
			if (gamepads.Length > 0) {
			
				// Search for matching profile
				GamepadMapping.Platform platform =
					GamepadMapping.RuntimePlatformToPlatform(Application.platform);
				// Joysticks are checked in the order Unity reports them. The first joystick with a
				// match wins, and for that joystick the first matching entry in presets is used.
				for (int j = 0; j < gamepads.Length; j++) {
					foreach (var check in presets) {
						if (check.IsMatch(gamepads[j], platform)) {
							preset = check;
							break;
						}
					}
					if (preset != null) {
						break;
					}
				}
			}
		
			// If defaultPreset is also null, no gamepad outputs are loaded.
			if (preset != null) {
				CurrentPreset = preset;
			} else {
				// No matching preset, so switch to default
				CurrentPreset = defaultPreset;
			}
		}
	}

	// ------ Update ------

	protected void Update ()
	{
		var group = Switch.Board.GetGroup(Walk, false);
		var active = group.FirstOrDefault(o => o.IsActive);
		// InputType changes only while some output is active. Otherwise it keeps the last
		// category.
		if (active != null)
		InputType = active.Category;
	}
}
