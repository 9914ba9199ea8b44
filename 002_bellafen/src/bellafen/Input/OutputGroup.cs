using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace bellafen.Input {

/// <summary>
/// A composite output holding other outputs, read as one: as binary it is active when any of its
/// outputs is, as linear it gives the value of largest magnitude.
/// 
/// The <see cref="Switch"/> keeps a root group per name holding a group per category, which holds
/// the outputs. A group has no inputs of its own but keeps its own usage, so a key down read
/// through the group marks the group used, not the outputs in it.
/// </summary>
public class OutputGroup : SwitchOutput, IOutput<bool>, IOutput<float>, IEnumerable<IOutput> {
    
    protected List<IOutput> outputs = new List<IOutput>();
    
    /// <summary>Add an output to the group.</summary>
    public void AddOutput(IOutput output) {
        outputs.Add(output);
    }
    
    /// <summary>Remove an output from the group.</summary>
    public void RemoveOutput(IOutput output) {
        outputs.Remove(output);
    }
    
    /// <summary>Output at an index, or null when out of range.</summary>
    public IOutput GetOutput(int index) {
        if (index < 0 || index >= outputs.Count) return null;
        return outputs[index];
    }
    
    /// <summary>The output with the given category (a root group's category groups), or null.</summary>
    public IOutput GetOutput(string category) {
        foreach (var output in outputs) {
            if (string.Equals(output.Category, category, StringComparison.OrdinalIgnoreCase)) {
                return output;
            }
        }
        return null;
    }
    
    public IEnumerator<IOutput> GetEnumerator() {
        return outputs.GetEnumerator();
    }
    
    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
    
    /// <summary>Groups are identified by name and category, e.g. "Jump:Keyboard".</summary>
    protected override string GetDefaultId() {
        return Name + SEPARATOR + (Category ?? string.Empty);
    }
    
    /// <inheritdoc />
    public override void RemapInput(int index, SwitchInput input) {
        throw new Exception("Cannot remap output group, provide a specific output to remap.");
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
    /// True when any output of the group is active; the outputs are read with the value options
    /// only, so only the group is marked used.
    /// </summary>
    public bool GetValue(OutputOptions options) {
        var result = false;
        if ((options & OptionsValueMask) != OutputOptions.Default || !IsUsed) {
            var valueOptions = options & ~OptionsUsageMask;
            foreach (var output in outputs) {
                var binary = output as IOutput<bool>;
                if (binary != null && binary.GetValue(valueOptions)) {
                    result = true;
                }
            }
        }
        if ((options & OptionsUsageMask) != OutputOptions.Default && result) {
            Use(options);
        }
        return result;
    }
    
    float IOutput<float>.GetValue() {
        return ((IOutput<float>)this).GetValue(OutputOptions.Default);
    }
    
    /// <summary>
    /// The value of largest magnitude among the group's linear outputs.
    /// </summary>
    float IOutput<float>.GetValue(OutputOptions options) {
        float result = 0;
        if ((options & OptionsValueMask) != OutputOptions.Default || !IsUsed) {
            var valueOptions = options & ~OptionsUsageMask;
            foreach (var output in outputs) {
                var linear = output as IOutput<float>;
                if (linear == null) continue;
                var value = linear.GetValue(valueOptions);
                if (Mathf.Abs(value) > Mathf.Abs(result)) {
                    result = value;
                }
            }
        }
        if ((options & OptionsUsageMask) != OutputOptions.Default && result != 0) {
            Use(options);
        }
        return result;
    }
}

}
