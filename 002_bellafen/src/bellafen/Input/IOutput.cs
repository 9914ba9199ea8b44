using System;
using System.Collections.Generic;

namespace bellafen.Input {

/// <summary>
/// An output of the <see cref="Switch"/> board: a named game function fed by one or more inputs.
/// </summary>
public interface IOutput {
    /// <summary>Name the game reads the output by, e.g. "Jump".</summary>
    string Name { get; }
    /// <summary>Category, e.g. "Keyboard" or "Gamepad".</summary>
    string Category { get; }
    /// <summary>Unique id, the key its bindings are saved under.</summary>
    string Id { get; }
    /// <summary>Provides the values the output leaves unset.</summary>
    IOutputDefaults Defaults { get; set; }
    
    /// <summary>The inputs currently used, fed to <see cref="Ingest"/> in this order.</summary>
    IEnumerable<SwitchInput> Inputs { get; }
    int InputCount { get; }
    SwitchInput GetInput(int index, bool defaultInput = false);
    void RemapInput(int index, SwitchInput input);
    
    bool IsActive { get; }
    bool IsUsed { get; }
    bool IsUserModified { get; }
    bool GetActive(OutputOptions options);
    void Use(OutputOptions options);
    
    /// <summary>Takes the raw values of <see cref="Inputs"/> for this frame.</summary>
    void Ingest(float[] rawValues);
    
    string Save();
    void Load(string input);
    void ResetModifications();
}

/// <summary>
/// An output that gives a value of type T (bool for buttons, float for axes).
/// </summary>
public interface IOutput<T> : IOutput {
    T GetValue();
    T GetValue(OutputOptions options);
}

}
