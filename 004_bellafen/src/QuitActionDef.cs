/*
 * Menu action that quits the application when its entry is selected.
 */
using UnityEngine;

public class QuitActionDef : MenuActionDef
{
	public override void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		Application.Quit();
	}
}
