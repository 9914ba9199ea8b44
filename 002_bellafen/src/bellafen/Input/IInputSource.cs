using System;
using System.Collections.Generic;

namespace bellafen.Input {

/// <summary>
/// A source of raw input values, registered with a <see cref="Switch"/> under its name.
/// </summary>
public interface IInputSource {
    /// <summary>Name that <see cref="SwitchInput.source"/> refers to.</summary>
    string SourceName { get; }
    /// <summary>All inputs the source has, scanned when remapping.</summary>
    IEnumerable<SwitchInput> InputList { get; }
    /// <summary>Raw value of an input: 0...1 for buttons, -1...1 for axes.</summary>
    float GetInput(SwitchInput input);
}

}
