/*
 * Maps each MenuAction to one shared definition object. The base class's virtual hooks do nothing,
 * and subclasses override them to react to menu events. Because one instance serves every entry
 * and menu using that action, per-entry state must live in the MenuEntry, not the definition.
 * None, Close and Back map to null because FantasticMenu handles them itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuActionDef
{
	#region Static

	private static Dictionary<MenuAction, MenuActionDef> definitions;
	
	static MenuActionDef()
	{
		definitions = new Dictionary<MenuAction, MenuActionDef> {
			{ MenuAction.None, null },
			{ MenuAction.Close, null },
			{ MenuAction.Back, null },
			
			{ MenuAction.OpenMenu, new OpenMenuActionDef() },
			{ MenuAction.OpenMenuUnlocked, new OpenMenuUnlockedActionDef() },
			{ MenuAction.OpenMenuJoystick, new OpenMenuJoystickActionDef() },

			{ MenuAction.LoadLevel, new LoadLevelActionDef() },
			{ MenuAction.LoadLevelIndex, new LoadLevelIndexActionDef() },
			{ MenuAction.LoadLevelUnlocked, new LoadLevelUnlockedActionDef() },
			{ MenuAction.LoadLevelLatest, new LoadLevelLatest() },

			{ MenuAction.NewGame, new NewGame() },
			
			{ MenuAction.Quit, new QuitActionDef() },
			{ MenuAction.Quality, new QualityActionDef() },
			{ MenuAction.Resolution, new ResolutionActionDef() },
			{ MenuAction.Fullscreen, new FullscreenActionDef() },
			{ MenuAction.Language, new LanguageActionDef() },
			{ MenuAction.Input, new InputActionDef() },
			{ MenuAction.Sensitivity, new SensitivityActionDef() },
			{ MenuAction.Calibrate, new CalibrateActionDef() },
            { MenuAction.ResetInput, new ResetInputActionDef() }
		};
	}

	/// <summary>
	/// Returns null both for actions mapped to null and for actions missing from the table.
	/// </summary>
	public static MenuActionDef For(MenuAction action)
	{
		if (!definitions.ContainsKey(action))
			return null;
		
		return definitions[action];
	}
	
	#endregion

	/// <summary>
	/// When false, the menu shows suffix and option strings untranslated.
	/// </summary>
	public virtual bool Translate
	{ get { return true; } }

	public virtual void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{}
		
	public virtual void MenuEntryDeselect(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{}
	
	public virtual void MenuOptionSelect(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{}
	
	public virtual void MenuChanged(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{}

	public virtual void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{}
		
	public virtual void MenuClosed(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{}
}
