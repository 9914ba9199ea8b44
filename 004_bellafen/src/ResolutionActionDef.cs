/*
 * A fullscreen resolution option. It lists the available resolutions sorted by width and then
 * height, with a final "default" option that means native resolution. The entry is visible only
 * while the fullscreen preference is on. Choosing an option saves the preference; leaving the
 * entry, closing the menu or executing the entry saves it and applies it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ResolutionActionDef : MenuActionDef {

	protected List<Resolution> resolutions;

	public override void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		resolutions = new List<Resolution>(Screen.resolutions);
		// The current resolution is used when none are reported, so the list is never empty.
		if(resolutions.Count == 0) {
			resolutions.Add(Screen.currentResolution);
		}
		// For example, 1280x720 sorts before 1280x1024, which sorts before 1920x1080.
		resolutions.Sort((a, b) => {
			int result = a.width.CompareTo(b.width);
			if(result == 0) {
				result = a.height.CompareTo(b.height);
			}
			return result;
		});

		entry.options = resolutions
			.Select(o => o.ResolutionString(" x "))
			.Append("default")
			.ToArray();
		entry.visible = FullscreenManager.FullscreenPref;

		entry.selectedOption = -1;
		if(!FullscreenManager.NativeResolution) {
			// A saved size that is not in the list gives -1, which falls through to "default".
			entry.selectedOption = resolutions.FindIndex(r => r.width == FullscreenManager.WidthPref && r.height == FullscreenManager.HeightPref);
		}
		if(entry.selectedOption < 0) {
			// The last index is the appended "default" option.
			entry.selectedOption = entry.options.Length - 1;
		}
	}

	public override void MenuOptionSelect(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		SaveChanges(menu, entry);
	}

	public override void MenuChanged(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		entry.visible = FullscreenManager.FullscreenPref;
	}

	public override void MenuEntryDeselect(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		ApplyChanges(menu, entry);
	}

	public override void MenuClosed(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		ApplyChanges(menu, entry);
	}

	public override void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		ApplyChanges(menu, entry);
	}

	public void SaveChanges(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		// Preferences change only while fullscreen is on; in a window the selection is not saved.
		if(FullscreenManager.FullscreenPref) {
			// Choosing "default" keeps the stored width and height and only switches to native
			// resolution.
			if(entry.selectedOption == entry.options.Length - 1) {
				FullscreenManager.NativeResolution = true;
			} else {
				FullscreenManager.NativeResolution = false;
				var res = resolutions[entry.selectedOption];
				FullscreenManager.WidthPref = res.width;
				FullscreenManager.HeightPref = res.height;
			}
		}
	}

	public void ApplyChanges(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		SaveChanges(menu, entry);
		FullscreenManager.ApplyPrefs();
	}

}
