/*
 * A fullscreen yes/no menu option, where index 1 means fullscreen. Choosing an option only stores
 * the preference. Executing the entry, leaving it or closing the menu stores the preference and
 * then applies it through FullscreenManager.
 */
using UnityEngine;

public class FullscreenActionDef : MenuActionDef {

	public override void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		entry.loopOptions = true;
		// The order matters: the option index is the boolean value, so 0 is "no" and 1 is "yes".
		entry.options = new string[] { "no", "yes" };
		entry.selectedOption = FullscreenManager.FullscreenPref ? 1 : 0;
	}

	public override void MenuOptionSelect(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		SaveChanges(menu, entry);
	}

	public override void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		ApplyChanges(menu, entry);
	}

	public override void MenuEntryDeselect(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		ApplyChanges(menu, entry);
	}

	public override void MenuClosed(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		ApplyChanges(menu, entry);
	}

	protected void SaveChanges(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		FullscreenManager.FullscreenPref = entry.selectedOption == 1;
	}

	protected void ApplyChanges(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		SaveChanges(menu, entry);
		FullscreenManager.ApplyPrefs();
	}

}
