using System;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Allow to select actions on PlaymakerFSMs in the inspector.
/// </summary>
[Conditional("UNITY_EDITOR")]
public class WightActionAttribute : PropertyAttribute {
	public WightActionAttribute() {}
}

/// <summary>
/// Display field as drop-down on order to select between a fixed
/// list of options (or Unity component types). The UNITY_COMPONENTS
/// constant is already available for all Unity components.
/// 
/// Example:
/// public class Sound {
/// 
///     //The dropdown will present following list of selections
///     //in the inspector.
///     [StringPopup("green", "red", "blue", 
///         StringPopupAttribute.UNITY_COMPONENTS)]
///     public string myString;
/// }
/// </summary>
[Conditional("UNITY_EDITOR")]
public class StringPopupAttribute : PropertyAttribute {
	public const string UNITY_COMPONENTS = "AudioSource,Collider,GameObject,Joint,ParticleEmitter,ParticleSystem,Renderer,Rigidbody";

	public string[] options;

	public StringPopupAttribute(params string[] options) {
		// A single argument containing commas is split, so the UNITY_COMPONENTS list can be passed
		// as one string.
		if(options.Length == 1 && options[0].Contains(",")) {
			this.options = options[0].Split(',');
		} else {
			this.options = options;
		}
	}
}

/// <summary>
/// Display a dropdown menu for choosing a layer mask in the inspector.
/// Add "Everything" as additionalOption if you want to add another
/// element above the layers. Some classes including Physics.RayCast expect -1
/// to mean everything.
/// </summary>
[Conditional("UNITY_EDITOR")]
public class LayerAttribute : PropertyAttribute {
	public string additionalOption;

	public LayerAttribute() {}
	public LayerAttribute(string additionalOption) {
		this.additionalOption = additionalOption;
	}
}
