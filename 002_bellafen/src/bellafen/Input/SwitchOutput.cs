using System;
using System.Collections.Generic;

using UnityEngine;

using Linq = System.Linq.Enumerable;

namespace bellafen.Input {

/// <summary>
/// Base class for all output implementations.
/// 
/// Provides a few characteristics that all outputs share:
/// 
/// <list type="bullet">
/// <item><description>
/// Name & Category - Used to identify the output.
/// </description></item>
/// <item><description>
/// Inputs - A list of inputs this output is currently using, can be modified in code or by
/// users at runtime.
/// </description></item>
/// </list>
/// 
/// <para>
/// Store and load calls encode the board name to allow players to store different
/// settings for different boards.
/// </para>
/// 
/// <para>
/// Each output can have several inputs that can be used to achieve the same function,
/// for example both a joystick axis and keyboard buttons can be used to control a character's movement.
/// </para>
/// 
/// <para>
/// The output has default inputs that are set when the output is created and that get reset when
/// the output is reset using <see cref="ResetModifications"/>. User modifications to the inputs 
/// are stored as a copy of the original default inputs and are saved when used
/// with a <see cref="Switch"/>.
/// </para>
/// </summary>
/// 
/// <remarks>
/// The main class is <see cref="Switch"/> that holds a collection of inputs and processes their state
/// every frame to allow outputs to return meaningful values.
/// </remarks>
public abstract class SwitchOutput : IOutput {
    #region Generic Options 
    
    /// <summary>
    /// Default category for all outputs that don't override the category.
    /// </summary>
    public const string DEFAULT_CATEGORY = "Default";

    #endregion
    
    #region Default Constructor Helpers
    
    /// <summary>
    /// List of inputs that are used by default to retrieve the output's value. 
    /// 
    /// To use a completely different input source (that's not connected
    /// to a gameobject to source it's input), create a new <see cref="IInputSource"/>
    /// implementation and provide its source name and key for the input.
    /// </summary>
    /// <value>The inputs.</value>
    public IEnumerable<SwitchInput> DefaultInputs {
    	get {
    	    // Default inputs are built once from the serialized ids, then cached; inputs set by a
    	    // constructor are used as they are.
    	    if (_defaultInputs == null && defaultInputIds != null) {
                _defaultInputs = new SwitchInput[defaultInputIds.Length];
                for (int i = 0; i < _defaultInputs.Length; i++) {
                    _defaultInputs[i] = SwitchInput.Deserialize(defaultInputIds[i]);
                }
    	    }
	        return _defaultInputs;
    	}
	}
    /// <summary>
    /// The inputs that are actually used by the output: the user's
    /// remapped inputs if there are any, otherwise the <see cref="DefaultInputs"/>.
    /// 
    /// The user can change inputs at runtime to remap inputs to different functions.
    /// </summary>
    /// <value>The inputs.</value>    
    public IEnumerable<SwitchInput> Inputs {
        // User inputs replace the whole default set; they are never merged per index.
        get { return _userInputs ?? DefaultInputs; }
    }
    
    protected SwitchInput[] _userInputs;
    protected SwitchInput[] _defaultInputs;
    
    #endregion
    
    #region Category & ID
    
    [SerializeField]
    private string _category = DEFAULT_CATEGORY;
    /// <summary>
    /// Category of this output.
    /// 
    /// Outputs can be grouped together by categories, e.g. all buttons in the UI can have category
    /// "UIButton" to help the user understand what functionality a key is bound to.
    /// </summary>
    /// <value>The category.</value>
    public string Category {
    	get { return _category; }
    	set { _category = value; }
	}
	
	[SerializeField]
    private string _name;
    /// <summary>
    /// Name of this output.
    /// </summary>
    public string Name {
        get { return _name; }
        set { _name = value; }
    }
	
	private string _id;
	/// <summary>
	/// Unique ID for this output.
	/// 
	/// The ID is a combination of the output's name, category and the serialized string
	/// of the default inputs.
	/// </summary>
	public string Id { 
        get {
            // Computed on first use and then fixed, so later changes to name, category or default
            // inputs do not change the id used for saving.
            if (_id == null) {
                _id = GetDefaultId();
            }
            return _id;
        }
        protected set {
            _id = value;
        }
    }
	
	/// <summary>
	/// Internal method to provide the default ID.
	/// </summary>
	/// <returns></returns>
    protected virtual string GetDefaultId() {
        // For name "Jump" and category "Default" the id is "Jump:Default:" followed by each
        // default input serialized and joined with ':'.
        return Name + SEPARATOR +
           (Category ?? string.Empty) + SEPARATOR +
           string.Join(SEPARATOR.ToString(), Linq.ToArray(Linq.Select(DefaultInputs, i => i.Serialize())));
    }
    
    /// <summary>
    /// Separator for separating parts of serialized values or ids.
    /// </summary>
    public const char SEPARATOR = ':';
	
    /// <summary>
    /// Instance to provides default values.
    /// </summary>
    /// <value>The defaults.</value>
    public IOutputDefaults Defaults { get; set; }
    
    #endregion
    
    /// <summary>
    /// Return the number of inputs this output has.
    /// </summary>
    public virtual int InputCount {
        get { return 0; }
    }

    #region Active status
    
    /// <summary>
    /// Active flag determines if the output is currently active or not.
    /// </summary>
    public bool IsActive {
        get {
            return GetActive(OutputOptions.Default);
        }
    }
    
    /// <summary>
    /// Flag that indicates if this output is currently used.
    /// </summary>
    public bool IsUsed {
        get {
            // Usage that only waits for the end of the frame does not count yet, so the output
            // still reads as active in the frame it was used.
            return Usage != OutputOptions.Default && (Usage & OutputOptions.UseAtEndOfFrame) == 0;
        }
    }
    
    /// <summary>
    /// Flag that indiacates if the inputs have been modified by the user.
    /// </summary>
    public bool IsUserModified {
        get {
            return _userInputs != null;
        }
    }
    
    #endregion
    
    #region Input Remapping

    /// <summary>
    /// Get the current input from the inputs array by index.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="defaultInput">Set to true to retrieve input from <see cref="DefaultInputs"/>.</param>
    public SwitchInput GetInput(int index, bool defaultInput = false) {
        if (index < 0 || index >= InputCount) {
            throw new Exception("Input index out of range: " + index);
        }
        // Falls back to defaults when the user has not remapped.
        if (_userInputs == null || defaultInput) {
            return Linq.ElementAt(DefaultInputs, index);
        } else {
            return _userInputs[index];
        }
    }
    
    /// <summary>
    /// Modify the <see cref="Inputs"/> at an index.
    /// </summary>
    /// <param name="index">Input index to change.</param>
    /// <param name="input">New input.</param>
    public virtual void RemapInput(int index, SwitchInput input) {
        if (index < 0 || index >= InputCount) {
            throw new Exception("Input index out of range: " + index);
        }
        // The first remap copies all defaults, so the other indices keep their current bindings
        // and IsUserModified becomes true.
        if (_userInputs == null) {
            _userInputs = new SwitchInput[InputCount];
            Array.Copy(Linq.ToArray(DefaultInputs), _userInputs, InputCount);
        }
        _userInputs[index] = input;
    }
    
    /// <summary>
    /// Serialize the default input ids.
    /// </summary>
    public void SerializeInputs() {
        if (defaultInputIds == null || defaultInputIds.Length != _defaultInputs.Length) {
            defaultInputIds = new string[_defaultInputs.Length];
        }
        for (int i = 0; i < _defaultInputs.Length; i++) {
            defaultInputIds[i] = _defaultInputs[i].Serialize();
        }
    }
    
    #endregion
    
    #region Value Processing & Usage

    /// <summary>
    /// Determine if the output is currently active with the given options.
    /// </summary>
    public bool GetActive(OutputOptions options) {
        // Only the value flags matter here; usage flags are dropped so this check never marks the
        // output used.
        options &= OutputOptions.IgnoreUsage | OutputOptions.Raw;
        if (options == OutputOptions.Default && IsUsed) {
            return false;
        } else {
            return GetActiveInternal(options);
        }
    }
    
    /// <summary>
    /// Internal implementation of <see cref="GetActive"/> to be provided by subclasses.
    /// </summary>
    protected virtual bool GetActiveInternal(OutputOptions options) {
        return false;
    }
    
    /// <summary>
    /// Marks the output as "used". Depending on options, usage is reset at the end of the frame
    /// or when the output becomes inactive.
    /// </summary>
    public void Use(OutputOptions options) {
        // Usage with no lifetime flag lasts until the end of the frame.
        if (!options.HasFlag(OutputOptions.UseUntilEndOfFrame) && !options.HasFlag(OutputOptions.UseUntilRelease)) {
            options |= OutputOptions.UseUntilEndOfFrame;
        }
        Usage = options & OptionsUsageMask;
    }

    /// <summary>
    /// Flag indicating if usage should still be kept, because the value is still pressed.
    /// </summary>
    protected OutputOptions Usage = OutputOptions.Default;
    
    /// <summary>
    /// Update an input with the given input values.
    /// 
    /// This method is called each frame by the input controller, requesting an output
    /// to re-check it's inputs.
    /// </summary>
    public virtual void Ingest(float[] rawValues) {
        // Usage ending at the end of the frame is cleared here; usage until release stays while
        // the output is still active and is cleared once it becomes inactive.
        if (Usage != OutputOptions.Default) {
            if (Usage.HasFlag(OutputOptions.UseUntilEndOfFrame)) {
                Usage = OutputOptions.Default;
            }
            bool active = GetActive(OutputOptions.IgnoreUsage);
            // A delayed usage becomes a real usage one frame later if the output is still held.
            if (active && Usage.HasFlag(OutputOptions.UseAtEndOfFrame)) {
                Usage &= ~OutputOptions.UseAtEndOfFrame;
            } else if (!active) {
                Usage = OutputOptions.Default;
            }
        }
    }
    
    /// <summary>
    /// Mask for all usage options.
    /// </summary>
    public const OutputOptions OptionsUsageMask = OutputOptions.UseUntilEndOfFrame | 
        OutputOptions.UseUntilRelease | OutputOptions.UseKeyDown | OutputOptions.UseAtEndOfFrame;
        
    /// <summary>
    /// Mask for all value options.
    /// </summary>
    public const OutputOptions OptionsValueMask = OutputOptions.Raw | OutputOptions.IgnoreUsage;
    
    #endregion
    
    #region Saving & Loading

    /// <summary>
    /// Save the set of user-inputs to a string.
    /// 
    /// Returns null if the inputs have not been modified by the user.
    /// </summary>
    public virtual string Save() {
        // Stored as serialized user inputs joined with ':'; subclasses append their own values
        // after these.
        if (IsUserModified) {
            return string.Join(SEPARATOR.ToString(), Linq.ToArray(Linq.Select<SwitchInput, string>(_userInputs, i => i.Serialize())));
        } else {
            return null;
        }
    }
    
    /// <summary>
    /// Load user-inputs from a string.
    /// 
    /// Remaining values after the inputs are passed on to <see cref="Load(IEnumerable{string})"/>.
    /// </summary>
    public void Load(string input) {
        // The first InputCount parts are inputs; an empty part keeps the default for that index.
        var inputs = input.Split(SEPARATOR);
        if (inputs.Length < InputCount) {
            Debug.LogWarning("Cannot load remapped input " + Name + ": Not enough inputs.");
            return;
        }
        _userInputs = new SwitchInput[InputCount];
        for (int i = 0; i < InputCount; i++) {
            if (!string.IsNullOrEmpty(inputs[i])) {
                _userInputs[i] = SwitchInput.Deserialize(inputs[i]);
            } else {
                _userInputs[i] = Linq.ElementAt(DefaultInputs, i);
            }
        }
        
        // Parts after the inputs go to the subclass, for example a stored cutoff.
        Load(Linq.Skip(inputs, InputCount));
    }
    
    /// <summary>
    /// Load implementation to be provided by subclasses, where the set of user inputs has
    /// been taken out of the list.
    /// </summary>
    protected virtual void Load(IEnumerable<string> values) {}
    
    /// <summary>
    /// Load a floating-point value from a string.
    /// </summary>
    protected void LoadFloat(string input, ref float output) {
        float value;
        // Unparsable or missing values leave the field unchanged.
        if (input != null && float.TryParse(input, out value)) {
            output = value;
        }
    }
    
    /// <summary>
    /// Reset all user-modifications (remapped inputs).
    /// 
    /// This will reset inputs to use the default input provided
    /// by <see cref="DefaultInputs"/>.
    /// </summary>
    public virtual void ResetModifications() {
        // Setting null makes Inputs and GetInput return the defaults again and clears
        // IsUserModified.
        _userInputs = null;
    }

    #endregion
    
    public override string ToString () {
        return string.Format ("[{0}: Name={1}, Category={2}, Inputs={3}, IsActive={4}, IsUserModified={5}, IsUsed={6}]", 
            GetType().Name, Name, Category, Inputs != null ? string.Join("/", Linq.ToArray(Linq.Select(Inputs, i => i.name))) : "null", 
            IsActive, IsUserModified, IsUsed);
    }
    
    /// <summary>
    /// Serialized ids of the default inputs.
    /// </summary>
    [SerializeField]
    protected string[] defaultInputIds;
}

}
