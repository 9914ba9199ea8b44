/*
 * Holds state shared during chapter display: text settings, last line height, string-keyed
 * fragment displays, assets and attributes, plus a host MonoBehaviour.
 */
using UnityEngine;
using System.Collections.Generic;

namespace bellafen.Titles
{
	public interface IDisplayState
	{
		TextConfig TextConfig { get; set; }
		float LastLineHeight { get; set; }
		IFragmentDisplay TextDisplay { get; set; }
		IFragmentDisplay SpaceDisplay { get; set; }
		Dictionary<string, IFragmentDisplay> FragmentDisplays { get; }
		Dictionary<string, UnityEngine.Object> Assets { get; }
		Dictionary<string, string> GlobalAttributes { get; }
		MonoBehaviour Host { get; }
	}

	/// <summary>
	/// Takes a Fragment plus the shared state, and either parses its attributes into an object or
	/// builds its RectTransform.
	/// </summary>
	public interface IFragmentDisplay
	{
		string Identifier { get; }
		object ParseAttributes(Fragment fragment, IDisplayState state);
		RectTransform Create(Fragment fragment, IDisplayState state);
	}
}
