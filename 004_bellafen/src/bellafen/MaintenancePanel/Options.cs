/*
 * Defines options that load from and save to text, each with an optional parameter and category
 * that fall back to defaults while unset. The typed subclasses keep a value whose setter calls
 * Apply on every assignment, so loading a value also applies it. Parse substitutes DefaultIniValue
 * for empty input and returns a default value when the text cannot be read.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Reflection;

namespace bellafen.MaintenancePanel {
	/// <summary>
	/// Base class for Options.
	/// </summary>
	public abstract class Option : IOption {

		public abstract string Name { get; }
		public string DefaultIniValue { get; protected set; }

		// Loading & Saving

		public abstract void Load(string input); 

		public abstract string Save();

		// Parameter

		public bool TakesParameter { get { return DefaultParameter != null; } }

		private string _parameter;
		/// <summary>
		/// Reading returns the assigned parameter, or DefaultParameter while none is assigned;
		/// assigning null brings the default back.
		/// </summary>
		public string Parameter {
			get { return _parameter ?? DefaultParameter; }
			set { _parameter = value; }
		}

		public string DefaultParameter { get; protected set; }

		// Category

		private string _category;

		public string Category {
			get { return _category ?? DefaultCategory; }
			set { _category = value; }
		}

		public string DefaultCategory { get; protected set; }

		// Apply

		public abstract void Apply();

	}

	public abstract class OptionEnum<TEnum> : Option, IOption<TEnum> {
		
		// Enum Value

		private TEnum _value;

		public TEnum Value {
			get { return _value; }
			set { 
				_value = value;
				Apply();
			}
		}

		private bool? _isMask = null;

		public bool IsMask {
			get {
				// The Flags check runs once and is cached in the nullable field; assigning IsMask
				// overrides it, and assigning null makes the next read check again.
				_isMask = _isMask ?? typeof(TEnum).GetCustomAttributes(typeof(FlagsAttribute), false).Any();
				return _isMask ?? false;
			}
			set { 
				_isMask = value;
			}
		}

		// Parsing

		public TEnum Parse(string input) {
			if (input.Length == 0) input = DefaultIniValue ?? string.Empty;
			try {
				// Names are matched ignoring case; an unknown name logs an error and yields the
				// enum's default value, which Load then assigns and applies.
				return (TEnum)Enum.Parse(typeof(TEnum), input, true);
			} catch {
				Debug.LogError("Failed to parse enum value of " + typeof(TEnum).Name + ": " + input);
				return default(TEnum);
			}
		}

		// Loading

		public override void Load(string input) {
			Value = Parse(input);
		}

		// Saving

		public string Save(TEnum input) {
			// The F format writes a flag combination as its names joined by commas, which
			// Enum.Parse can read back.
			return ((Enum)(object)input).ToString("F");
		}

		public override string Save() {
			return Save(Value);
		}
	}

	public abstract class OptionFloat : Option, IOption<float> {
		
		// Value
		
		private float _value;
		
		public float Value {
			get { return _value; }
			set { 
				_value = value;
				Apply();
			}
		}
		
		// Parsing

		public float Parse(string input) {
			if (input.Length == 0) input = DefaultIniValue ?? string.Empty;
			float value;
			// Parsing uses the current culture; unparsable text, including empty text with no
			// DefaultIniValue, yields 0.
			if (float.TryParse(input, out value)) {
				return value;
			}
			else {
				return 0;
			}
		}

		// Loading

		public override void Load(string input) {
			Value = Parse(input);
		}

		// Saving

		public string Save(float input) {
			// R formats the float so that parsing the text back gives the same value.
			return input.ToString("R");
		}

		public override string Save() {
			return Save(Value);
		}
	}

	public abstract class OptionInt : Option, IOption<int> {
		
		// Value
		
		private int _value;
		
		public int Value {
			get { return _value; }
			set { 
				_value = value;
				Apply();
			}
		}
		
		// Parsing
		
		public int Parse(string input) {
			if (input.Length == 0) input = DefaultIniValue ?? string.Empty;
			int value;
			if (int.TryParse(input, out value)) {
				return value;
			}
			else {
				return 0;
			}
		}
		
		// Loading
		
		public override void Load(string input) {
			Value = Parse(input);
		}
		
		// Saving
		
		public string Save(int input) {
			return input.ToString();
		}
		
		public override string Save() {
			return Save(Value);
		}
	}

	public abstract class OptionString : Option, IOption<string> {
		
		// Value
		
		private string _value;
		
		public string Value {
			get { return _value; }
			set { 
				_value = value;
				Apply();
			}
		}

		// Parsing

		public string Parse(string input) {
			if (input.Length == 0) input = DefaultIniValue ?? string.Empty;
			return input;
		}
		
		// Loading
		
		public override void Load(string input) {
			// Load assigns the input directly, so empty text stays empty instead of taking
			// DefaultIniValue as Parse would.
			Value = input;
		}
		
		// Saving
		
		public string Save(string input) {
			return input;
		}
		
		public override string Save() {
			return Value;
		}
	}
}
