/*
 * Reads Unity's Input for the Switch board. InputList builds its list once, on first use, from
 * every name in UnityInput.KeysByName plus the any-joystick axes 1 to JoyAxisCount. GetInput
 * returns the raw axis value for a linear input; for any other input it returns 1 or 0 for its
 * key, looked up by KeyCode where the name is known and by name otherwise.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace bellafen.Input {

/// <summary>
/// Input source reading Unity's Input: keys and joystick buttons as 0 or 1, joystick axes
/// from -1 to 1.
/// </summary>
public class UnityInputSource : IInputSource {
    
    public string SourceName {
        get { return UnityInput.SourceName; }
    }
    
    /// <summary>All keys, then the axes of any joystick.</summary>
    public IEnumerable<SwitchInput> InputList {
        get {
            if (inputList == null) {
                inputList = new List<SwitchInput>();
                foreach (var name in UnityInput.KeysByName.Keys) {
                    inputList.Add(new SwitchInput(SourceName, name));
                }
                for (int axis = 1; axis <= UnityInput.JoyAxisCount; axis++) {
                    inputList.Add(UnityInput.JoyAxis(0, axis));
                }
            }
            return inputList;
        }
    }
    protected List<SwitchInput> inputList;
    
    public float GetInput(SwitchInput input) {
        if (input.isLinear) {
            // The raw axis is unsmoothed, because LinearOutput applies its own dead zone and
            // easing.
            return UnityEngine.Input.GetAxisRaw(input.name);
        }
        KeyCode key;
        if (UnityInput.KeysByName.TryGetValue(input.name, out key)) {
            return UnityEngine.Input.GetKey(key) ? 1 : 0;
        }
        return UnityEngine.Input.GetKey(input.name) ? 1 : 0;
    }
}

}
