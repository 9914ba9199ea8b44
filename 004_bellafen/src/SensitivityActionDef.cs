/*
 * A menu action that overrides the open and close hooks with empty bodies, so both hooks do
 * nothing.
 */
using UnityEngine;

public class SensitivityActionDef : MenuActionDef {

	public override void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
	}

	public override void MenuClosed(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
	}

}
