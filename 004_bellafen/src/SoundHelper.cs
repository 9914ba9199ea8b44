/*
 * Maps sound names, matched case-insensitively, to SoundDef entries and plays them on pooled
 * sources attached to the Core entity. The name-based Play variants try fallbacks in turn:
 * alternative names, a suffix added to each name, or every combination of optional extensions, and
 * an action named "Silent" suppresses sound altogether. Play(SoundDef) applies the sound's
 * concurrency rule, takes a source from the pool, and tracks it per SoundDef until FinishedPlaying
 * removes it and returns it to the pool. Stop, IsPlaying and DetachLastSound all work on these
 * tracked sources.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections.Generic;

public class SoundHelper : WightHelper
{
	// -----------------------------------
	#region Variables
	// -----------------------------------

	protected Dictionary<string, SoundDef> sounds = new Dictionary<string, SoundDef>(StringComparer.OrdinalIgnoreCase);
	/// <summary>
	/// Sources currently playing each SoundDef; entries are removed by each source's
	/// FinishedPlaying handler.
	/// </summary>
	protected Dictionary<SoundDef, List<ISoundSource>> sources = new Dictionary<SoundDef, List<ISoundSource>>();

	// -----------------------------------
	#endregion
	
	// -----------------------------------
	#region Basic API Methods
	// -----------------------------------

	public void Register(string name, SoundDef sound)
	{
		// Registering an existing name replaces its SoundDef.
		sounds[name] = sound;
	}

	public void Register(string[] names, SoundDef sound)
	{
		foreach (var name in names)
			this.Register(name, sound);
	}

	public void Unregister(string name)
	{
		sounds.Remove(name);
	}
	
	public void Unregister(string[] names)
	{
		foreach (var name in names)
			this.Unregister(name);
	}

	/// <summary>
	/// The first registered name is used even if Play(SoundDef) then returns null for concurrency,
	/// so later names are not tried in that case.
	/// </summary>
	public SoundDef Play(string firstName, params string[] otherNames)
	{
		if (sounds.ContainsKey(firstName))
			return Play(sounds[firstName]);
		
		foreach (var otherName in otherNames)
			if (sounds.ContainsKey(otherName))
				return Play(sounds[otherName]);

		return null;
	}
	
	public SoundDef Play(WightAction action, params string[] otherNames)
	{
		if (this.IsSilent(action))
			return null;
		
		// An explicit soundName is played alone, without otherNames as fallbacks.
		if (!String.IsNullOrEmpty(action.soundName))
			return this.Play(action.soundName);
		
		return this.Play(action.type, otherNames);
	}

	/// <summary>
	/// Each candidate gets the suffix appended, e.g. "Jump" with "_Left" looks up "Jump_Left"; a
	/// null result, including one blocked by concurrency, moves on to the next name.
	/// </summary>
	public SoundDef PlaySuffixed(string suffix, string firstName, params string[] otherNames)
	{
		var result = this.Play(firstName + suffix);
		if (result != null)
			return result;

		foreach (var otherName in otherNames) {
			result = this.Play(otherName + suffix);
			if (result != null)
				return result;
		}

		return null;
	}
	
	public SoundDef PlaySuffixed(string suffix, WightAction action, params string[] otherNames)
	{
		if (this.IsSilent(action))
			return null;
		
		if (!String.IsNullOrEmpty(action.soundName))
			return this.PlaySuffixed(suffix, action.soundName);
		
		return this.PlaySuffixed(suffix, action.type, otherNames);
	}

	public SoundDef PlayExtended(string baseName, params string[] extensions)
	{
		if (extensions.Length == 0)
			return this.Play(baseName);

		// Tries the most extended name first and the bare base name last.
		foreach (var name in this.Permutor(baseName, extensions)) {
			if (sounds.ContainsKey(name))
				return Play(sounds[name]);
		}

		return null;
	}

	public SoundDef PlayExtended(string[] names, params string[] extensions)
	{
		foreach (var name in names) {
			var result = this.PlayExtended(name, extensions);
			if (result != null)
				return result;
		}
		
		return null;
	}

	public SoundDef PlayExtended(WightAction action, params string[] extensions)
	{
		if (this.IsSilent(action))
			return null;
		
		if (!String.IsNullOrEmpty(action.soundName))
			return this.PlayExtended(action.soundName, extensions);
		
		return this.PlayExtended(action.type, extensions);
	}

	public SoundDef PlaySuffixedExtended(string suffix, string[] names, params string[] extensions)
	{
		foreach (var name in names) {
			var result = this.PlayExtended(name + suffix, extensions);
			if (result != null)
				return result;
		}
		
		return null;
	}

	public SoundDef PlaySuffixedExtended(string suffix, WightAction action, string[] otherNames, params string[] extensions)
	{
		if (this.IsSilent(action))
			return null;
		
		if (!String.IsNullOrEmpty(action.soundName))
			return this.PlaySuffixedExtended(suffix, new string[] {action.soundName}, extensions);
		
		// action.type is tried before otherNames.
		return this.PlaySuffixedExtended(suffix, otherNames.Prepend(action.type).ToArray(), extensions);
	}

	// -----------------------------------
	#endregion

	// ------------------------------------------
	#region Advanced API Methods
	// ------------------------------------------
	public SoundDef Play(SoundDef sound)
	{
		if (sound == null)
			return null;

		var playlist = sound.GetPlaylist();
		if (playlist == null)
			return null;

		// Parallel sounds always start a new source; StopFormer stops the running ones first; any
		// other mode refuses while the sound is playing.
		if (sound.concurrency != SoundConcurrency.Parallel && this.IsPlaying(sound)) {
			if (sound.concurrency == SoundConcurrency.StopFormer)
				this.Stop(sound);
			else
				return null;
		}

		var source = Sound.GetSource(Core, sound.template);

		if (!this.sources.ContainsKey(sound)) {
			this.sources[sound] = new List<ISoundSource>();
		}
		this.sources[sound].Add(source);

		// The handler untracks the source and returns it to the pool under the same template it
		// was taken with.
		source.FinishedPlaying += (sender, args) => {
			this.sources[sound].Remove(source);
			Sound.ReturnSource(sound.template, source);
		};

		source.Play(sound, playlist);
		
		return sound;
	}

	public void Stop(SoundDef sound)
	{
		if (sound == null || !this.sources.ContainsKey(sound))
			return;

		// Iterates a snapshot so the FinishedPlaying handler can remove sources from the list
		// while they stop.
		foreach (var source in this.sources[sound].ToArray()) {
			source.Stop(sound, resetSource: false);
		}
	}

	public void ActionEnded(WightActionContext context)
	{
		// Only continuous sounds are stopped when their action ends.
		if (context.soundData == null || !context.soundData.continuous)
			return;

		Stop(context.soundData);
	}
	
	public bool IsPlaying(SoundDef sound)
	{
		if (sound == null || !this.sources.ContainsKey(sound))
			return false;
		
		return this.sources[sound].Count > 0;
	}

	/// Removes sound sources from the core for continued playback
	public void DetachLastSound(SoundDef sound)
	{
		if (sound != null && sources.ContainsKey(sound) && sources[sound].Count > 0) {
			// Only the most recently started source is unparented, so it no longer follows Core's
			// transform.
			sources[sound].Last().Host.transform.parent = null;
		}
	}
	// ------------------------------------------
	#endregion

	// ------------------------------------------
	#region Convenience Methods
	// ------------------------------------------
	protected bool IsSilent(WightAction action)
	{
		return "Silent".Equals(action.soundName, StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Resolves a name the same way the action-based Play overloads do, returning null for
	/// "Silent".
	/// </summary>
	protected string SoundName(WightAction action)
	{
		if ("Silent".Equals(action.soundName, StringComparison.OrdinalIgnoreCase))
			return null;

		if (!String.IsNullOrEmpty(action.soundName))
			return action.soundName;

		return action.type;
	}

	protected IEnumerable<string> Permutor(string baseName, string[] extensions)
	{
		// Yay bitmasks
		var possibilities = Mathf.FloorToInt(Mathf.Pow(2,extensions.Length));
		for (int i = possibilities - 1; i >= 0; i--) {
			string current = baseName;
			for (int j = 0; j < extensions.Length; j++) {
				if ((i & (1 << j)) > 0)	// Test for bit
					current += extensions[j];
			}
			
			yield return current;
		}
	}
	// ------------------------------------------
	#endregion
}
