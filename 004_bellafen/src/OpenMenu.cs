/*
 * Menu actions that open another menu by name through FantasticMenuManager. Some entries are
 * hidden until enough levels are unlocked, or unless a joystick is present.
 */
using System;
using System.Linq;
using UnityEngine;

public class OpenMenuActionDef : MenuActionDef
{
	public override void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		OpenMenu(entry.argument);
	}

	protected void OpenMenu(string name)
	{
		FantasticMenuManager.Instance.OpenMenu(name);
	}
}

public class OpenMenuUnlockedActionDef : OpenMenuActionDef
{
	/// <summary>
	/// The argument has the form limit_menuName, e.g. "5_Bonus_Menu": shown once Unlocked reaches
	/// 5.
	/// </summary>
	public override void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		base.MenuOpened(menu, entry);
		var args = entry.argument.Split('_');
		
		var limit = int.Parse(args[0]);
		
		entry.visible = LevelManager.Unlocked >= limit;
	}
	
	public override void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		var args = entry.argument.Split('_');
		
		// Rejoins everything after the first underscore, so "5_Bonus_Menu" opens "Bonus_Menu".
		var name = string.Join("_", args.Skip(1).ToArray());
		
 		OpenMenu(name);
 	}
}

public class OpenMenuJoystickActionDef : OpenMenuActionDef
{
	public override void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		base.MenuOpened(menu, entry);
		
	    // Shown only while Unity reports at least one joystick name.
	    entry.visible = Input.GetJoystickNames().Length > 0;
	}
}
