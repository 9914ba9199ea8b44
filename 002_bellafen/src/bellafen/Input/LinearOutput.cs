using System;
using System.Collections.Generic;

using UnityEngine;

using Linq = System.Linq.Enumerable;

namespace bellafen.Input {

/// <summary>
/// Linear outputs consist of a negative and a positive input and give a value from -1 to 1.
/// It corresponds to a "GetAxis" call in standard Unity Input.
/// 
/// Read as binary, the output is active while its value is beyond the binary cutoff in either
/// direction.
/// </summary>
/// <seealso cref="IOutput{T}"/>
[Serializable]
public class LinearOutput : SwitchOutput, IOutput<float>, IOutput<bool> {

    /// <summary>
    /// Constructor.
    /// </summary>
    public LinearOutput() {}
    
    /// <summary>
    /// Initialize the output with the given name, category and ID.
    /// </summary>
    /// <param name="name">Name of this output (what gets passed to <see cref="Switch.GetLinear(string)"/>.</param>
    /// <param name="category">Category under which to group this output.</param>
    /// <param name="id">Custom ID for this output.</param>
    /// <param name="negative">The input that moves the value towards -1.</param>
    /// <param name="positive">The input that moves the value towards 1.</param>
    public LinearOutput(string name, string category, string id, SwitchInput negative, SwitchInput positive) {
        Name = name;
        Category = category;
        Id = id;
        _defaultInputs = new[] { negative, positive };
    }
    
    // A negative value means unset and uses the value from Defaults, as in BinaryOutput.
    [SerializeField]
    private float _binaryCutoff = -1;
    [SerializeField]
    private float _deadZone = -1;
    [SerializeField]
    private float _sensitivity = -1;
    [SerializeField]
    private float _gravity = -1;
    
    public float BinaryCutoff {
        get { return _binaryCutoff < 0 ? Defaults.BinaryCutoff : _binaryCutoff; }
        set { _binaryCutoff = value; }
    }
    
    /// <summary>Target values closer to 0 than this count as 0.</summary>
    public float DeadZone {
        get { return _deadZone < 0 ? Defaults.DeadZone : _deadZone; }
        set { _deadZone = value; }
    }
    
    /// <summary>Units per second the value moves towards a pressed direction.</summary>
    public float Sensitivity {
        get { return _sensitivity < 0 ? Defaults.Sensitivity : _sensitivity; }
        set { _sensitivity = value; }
    }
    
    /// <summary>Units per second the value falls back to 0 when nothing is pressed.</summary>
    public float Gravity {
        get { return _gravity < 0 ? Defaults.Gravity : _gravity; }
        set { _gravity = value; }
    }
    
    /// <summary>
    /// The number of inputs the output has.
    /// </summary>
    public override int InputCount {
        get { return 2; }
    }
    
    /// <summary>
    /// Raw value: positive minus negative input.
    /// </summary>
    protected float RawValue;
    /// <summary>
    /// Raw value after the dead zone, which <see cref="Value"/> eases towards.
    /// </summary>
    protected float TargetValue;
    /// <summary>
    /// Value after easing.
    /// </summary>
    protected float Value;
    
    /// <summary>
    /// Process inputs and determine values that will be returned from GetBinary/GetLinear.
    /// </summary>
    public override void Ingest(float[] rawValues) {
        var inputs = Linq.ToArray(Linq.Take(Inputs, 2));
        RawValue = inputs[1].TakeSign(rawValues[1]) - inputs[0].TakeSign(rawValues[0]);
        TargetValue = Mathf.Abs(RawValue) < DeadZone ? 0 : Mathf.Clamp(RawValue, -1, 1);
        
        // Towards a pressed direction with sensitivity, back to 0 with gravity; a reversed
        // direction starts from 0, as Unity's axes snap.
        if (TargetValue == 0) {
            Value = MoveTowards(Value, 0, Gravity);
        } else {
            if (Mathf.Sign(TargetValue) != Mathf.Sign(Value)) Value = 0;
            Value = MoveTowards(Value, TargetValue, Sensitivity);
        }
        
        base.Ingest(rawValues);
    }
    
    /// <summary>
    /// Move a value at speed units per real second; an infinite speed reaches the target at once.
    /// </summary>
    protected static float MoveTowards(float current, float target, float speed) {
        if (float.IsPositiveInfinity(speed)) return target;
        return Mathf.MoveTowards(current, target, speed * Switch.RealDeltaTime);
    }
    
    /// <inheritdoc />
    protected override bool GetActiveInternal(OutputOptions options) {
        return ((IOutput<bool>)this).GetValue(options);
    }
    
    /// <summary>
    /// Convenience to use <see cref="OutputOptions.Default"/> with <see cref="GetValue"/>.
    /// </summary>
    public float GetValue() {
        return GetValue(OutputOptions.Default);
    }
    
    /// <summary>
    /// Retrieve the linear value, from -1 to 1.
    /// </summary>
    public float GetValue(OutputOptions options) {
        var result = ReadValue(options);
        // As for binary outputs, usage is set only while the output is active.
        if ((options & OptionsUsageMask) != OutputOptions.Default && Mathf.Abs(result) > BinaryCutoff) {
            Use(options);
        }
        return result;
    }
    
    bool IOutput<bool>.GetValue() {
        return ((IOutput<bool>)this).GetValue(OutputOptions.Default);
    }
    
    bool IOutput<bool>.GetValue(OutputOptions options) {
        var raw = (options & (OutputOptions.Raw | OutputOptions.IgnoreRaw)) == OutputOptions.Raw;
        var result = Mathf.Abs(ReadValue(options)) > (raw ? 0 : BinaryCutoff);
        if ((options & OptionsUsageMask) != OutputOptions.Default && result) {
            Use(options);
        }
        return result;
    }
    
    /// <summary>
    /// The value for the given value options; 0 while used unless usage is ignored.
    /// </summary>
    protected float ReadValue(OutputOptions options) {
        if ((options & OptionsValueMask) == OutputOptions.Default && IsUsed) return 0;
        if ((options & (OutputOptions.Raw | OutputOptions.IgnoreRaw)) == OutputOptions.Raw) return RawValue;
        if ((options & OutputOptions.NoInitialDelay) != 0) return TargetValue;
        return Value;
    }
    
    /// <inheritdoc />
    public override string Save() {
        return base.Save() + SEPARATOR + _binaryCutoff.ToString("R") + SEPARATOR + _deadZone.ToString("R")
            + SEPARATOR + _sensitivity.ToString("R") + SEPARATOR + _gravity.ToString("R");
    }
    
    /// <inheritdoc />
    protected override void Load(IEnumerable<string> values) {
        LoadFloat(Linq.ElementAtOrDefault(values, 0), ref _binaryCutoff);
        LoadFloat(Linq.ElementAtOrDefault(values, 1), ref _deadZone);
        LoadFloat(Linq.ElementAtOrDefault(values, 2), ref _sensitivity);
        LoadFloat(Linq.ElementAtOrDefault(values, 3), ref _gravity);
    }
}

}
