/*
 * Menu actions that start play. They load a random level picked by name or by index, load a level
 * gated by unlock progress, continue from saved progress, or start a new game. The last three also
 * set the entry's visibility when the menu opens.
 */
using System;
using System.Linq;
using UnityEngine;

public class LoadLevelActionDef : MenuActionDef
{
	public override void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		LoadLevel(entry.argument);
	}
	
	/// <summary>
	/// The argument is a comma-separated list of level names, and one is picked at random. A name
	/// the LevelManager cannot find (index below 0) loads nothing.
	/// </summary>
	protected virtual void LoadLevel(string argument)
	{
		var levels = argument.SplitCommaSeparated();
		var name = levels[UnityEngine.Random.Range(0, levels.Length)];
		
		var lvl = LevelManager.SharedInstance.FindLevel(name);
		
		if (lvl < 0)
		{
			return;
		}
		
		LevelManager.SharedInstance.LoadLevel(lvl, LevelManager.loadFading);
	}
}

public class LoadLevelIndexActionDef : MenuActionDef
{
	public override void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		LoadLevel(entry.argument);
	}
	
	protected virtual void LoadLevel(string argument)
	{
		// The argument must be comma-separated integers; int.Parse throws on anything else.
		var levels = argument.SplitCommaSeparated().Select(p => int.Parse(p)).ToList();
		var lvl = levels[UnityEngine.Random.Range(0, levels.Count)];
		
		LevelManager.SharedInstance.LoadLevel(lvl, LevelManager.loadFading);
	}
}

public class LoadLevelUnlockedActionDef : LoadLevelActionDef
{
	/// <summary>
	/// One number serves as both unlock threshold and level index: "3" shows the entry once
	/// Unlocked is at least 3 and loads level 3.
	/// </summary>
	public override void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		base.MenuOpened(menu, entry);
		
		var limit = int.Parse(entry.argument);
		
		entry.visible = LevelManager.Unlocked >= limit;
	}
	
	protected override void LoadLevel(string argument)
	{
		var lvl = int.Parse(argument);
		
		LevelManager.SharedInstance.LoadLevel(lvl, LevelManager.loadFading);
	}
}

public class LoadLevelLatest : LoadLevelActionDef
{
	public override void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		base.MenuOpened(menu, entry);
		
		// Visible only when progress exists; NewGame uses the opposite test, so only one of the
		// two entries shows at a time.
		entry.visible = LevelManager.HasProgress;
	}
	
	protected override void LoadLevel(string argument)
	{
		LevelManager.SharedInstance.LoadLatestLevel(LevelManager.loadFading);
	}
}

public class NewGame : LoadLevelActionDef
{
	public override void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		base.MenuOpened(menu, entry);
		
		entry.visible = !LevelManager.HasProgress;
	}
	
	protected override void LoadLevel(string argument)
	{
		LevelManager.SharedInstance.NewGame( LevelManager.loadFading );
	}
}
