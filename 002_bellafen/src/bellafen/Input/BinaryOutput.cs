using System;
using System.Collections.Generic;

using UnityEngine;

using Linq = System.Linq.Enumerable;

namespace bellafen.Input {

/// <summary>
/// Binary outputs consist of one button that can be released or pressed. It corresponds to a
/// "GetKey" call in standard Unity Input.
/// </summary>
/// <seealso cref="IOutput{T}"/>
[Serializable]
public class BinaryOutput : SwitchOutput, IOutput<bool> {

    /// <summary>
    /// Constructor.
    /// </summary>
    public BinaryOutput() {}
    
    /// <summary>
    /// Initialize with the given input.
    /// 
    /// The other constructors allow providing more details.
    /// </summary>
    /// <param name="name">Name of the output (what get passed to <see cref="Switch.GetBinary(string)"/>.</param>
    /// <param name="input">The inputs to monitor for the output to become active.</param>
    public BinaryOutput(string name, SwitchInput input) : this(name, null, null, input) {}
    
    /// <summary>
    /// Initialize the output with the given name and category.
    /// </summary>
    /// <param name="name">Name of this output (what gets passed to <see cref="Switch.GetBinary(string)"/>.</param>
    /// <param name="category">Category under which to group this output.</param>
    /// <param name="input">The input to monitor for the output to become active.</param>
    public BinaryOutput(string name, string category, SwitchInput input) : this(name, category, null, input) {}
    
    /// <summary>
    /// Initialize the output with the given name, category and ID.
    /// </summary>
    /// <param name="name">Name of this output (what gets passed to <see cref="Switch.GetBinary(string)"/>.</param>
    /// <param name="category">Category under which to group this output.</param>
    /// <param name="id">Custom ID for this output.</param>
    /// <param name="input">The input to monitor for the output to become active.</param>
    public BinaryOutput(string name, string category, string id, SwitchInput input) {
        Name = name;
        Category = category;
        Id = id;
        _defaultInputs = new[] { input };
    }
    
    [SerializeField]
    private float _binaryCutoff = -1;
    /// <summary>
    /// Get binary cutoff. Returns the local <see cref="BinaryCutoff"/> if set,
    /// otherwise <see cref="SwitchOutput.Defaults"/>.
    /// </summary>
    public float BinaryCutoff { 
        // A negative cutoff means unset: -1 uses the board default (0.5), while 0.3 would be used
        // as is.
        get { return _binaryCutoff < 0 ? Defaults.BinaryCutoff : _binaryCutoff; }
        set { _binaryCutoff = value; }
    }
    
    /// <summary>
    /// The number of inputs the output has.
    /// </summary>
    public override int InputCount {
        get { return 1; }
    }
    
    /// <summary>
    /// Raw value before cutoff.
    /// </summary>
    protected float RawValue;
    /// <summary>
    /// Value after cutoff.
    /// </summary>
    protected float Value;
    
    /// <summary>
    /// Process inputs and determine values that will be returned from GetBinary/GetLinear.
    /// </summary>
    public override void Ingest(float[] rawValues) {
        var input = Linq.First(Inputs);
        // Only the first input is read; TakeSign applies the input's direction so a raw value can
        // come out negative.
        RawValue = input.TakeSign(rawValues[0]);
        
        // With cutoff 0.5 a raw 0.6 gives Value 1 and a raw 0.4 gives 0; the absolute value lets a
        // negative direction still press the button.
        Value = Mathf.Abs(RawValue) > BinaryCutoff ? 1 : 0;

        // Value must be set before the base call, since the base checks whether the output is
        // still active to decide when usage ends.
        base.Ingest(rawValues);
    }
    
    /// <inheritdoc />
    protected override bool GetActiveInternal(OutputOptions options) {
        return GetValue(options);
    }
    
    /// <summary>
    /// Convenience to use <see cref="OutputOptions.Default"/> with <see cref="GetValue"/>.
    /// </summary>
    public bool GetValue() {
        return GetValue(OutputOptions.Default);
    }

    /// <summary>
    /// Retrieve the binary value from the state machine.
    /// </summary>
    public bool GetValue(OutputOptions options) {
        var mode = options & OptionsValueMask;
        var result = false;
        // In default mode a used output reads false; Raw or IgnoreUsage still read the held state.
        if (mode != OutputOptions.Default || !IsUsed) {
            // Raw compares the magnitude of the value with 0, so any tiny deflection in either
            // direction counts as pressed.
            var value = mode == OutputOptions.Raw ? Mathf.Abs(RawValue) : Value;
            result = value > 0;
        }
        
        // Usage is set only when the result is true, so reading a released key never marks it
        // used.
        if ((options & OptionsUsageMask) != OutputOptions.Default && result) {
            Use(options);
        }
        
        return result;
    }
    
    /// <inheritdoc />
    public override string Save() {
        // The cutoff is written with "R" so it reads back as exactly the same float; -1 is stored
        // when it is unset.
        return base.Save() + SEPARATOR + this._binaryCutoff.ToString("R");
    }
    
    /// <inheritdoc />
    protected override void Load(IEnumerable<string> values) {
        // A missing element leaves the current cutoff unchanged.
        LoadFloat(Linq.ElementAtOrDefault(values, 0), ref this._binaryCutoff);
    }
}

}
