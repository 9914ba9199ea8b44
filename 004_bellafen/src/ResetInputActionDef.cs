/*
 * Executing the entry resets input modifications and reloads the menu to show the bindings.
 */
using UnityEngine;
using bellafen.Input;

public class ResetInputActionDef : MenuActionDef {

	public override void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		Switch.Board.ResetModifications();
		menu.Reload();
	}

}
