/*
 * Manages the shared state of the menu system: it turns named sets of menu prefabs into instances,
 * tracks which menu is open, keeps a back stack, and counts how many menus are part-way through
 * opening or closing. Menus add themselves to a static list and report each open and close through
 * the four On… callbacks. Those callbacks push the previous menu onto the stack, pause and resume
 * time, and tween the background fade and the sound channels. Update reads the configured keys
 * only while no transition is running, and OnGUI draws the background using the current fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Bellafen.Tweener;
using bellafen.Input;

public class FantasticMenuManager : MonoBehaviour {

	/// <summary>
	/// A named group of prefabs; sets are looked up by case-insensitive name, and the set called
	/// "Base" is given special treatment.
	/// </summary>
	[System.Serializable]
	public struct MenuSet
	{
		public string setName;
		public FantasticMenu[] menuPrefabs;
	}

	public MenuSet[] menuSets;

	/// <summary>
	/// Activated in Awake, after the "Base" set has been loaded.
	/// </summary>
	public string defaultSet = "Release";

	/// <summary>
	/// Opened once from Start; Back and the key handling in Update never close this menu.
	/// </summary>
	public string sceneMenu;

	public int fontSize = 35;

	public FantasticMenu.BackgroundConfig background;
	public float fadeInDuration = 0.5f;
	public float fadeOutDuration = 1f;
	/// <summary>
	/// Faded to 0 when a menu opens over the game and back to 1 when the last menu closes.
	/// </summary>
	public string[] fadeOutChannels;

	[System.Serializable]
	public class MenuKeyConfig {
		public string key;
		public string menu;
	}
	/// <summary>
	/// Each key is "any", "default" (the MenuToggle input), or a Unity key name passed to
	/// Input.GetKeyDown.
	/// </summary>
	public MenuKeyConfig[] keys;

	protected MenuSet activeSet;
	/// <summary>
	/// Maps each prefab to its instance, so a prefab shared by several sets is instantiated only
	/// once.
	/// </summary>
	protected Dictionary<FantasticMenu, FantasticMenu> prefabMapping = new Dictionary<FantasticMenu, FantasticMenu>();

	/// <summary>
	/// Filled by the menus themselves; OpenMenu searches only this list, not prefabMapping.
	/// </summary>
	protected static List<FantasticMenu> menus = new List<FantasticMenu>();
	public static FantasticMenuManager Instance { get; protected set; }
	public static void RegisterMenu(FantasticMenu menu)
	{
		menus.Add(menu);
	}
	public static void UnregisterMenu(FantasticMenu menu)
	{
		menus.Remove(menu);
	}

	public bool MenuEnabled {
		get {
			return _menuEnabled;
		}
		// Disabling also closes the menu that is open at that moment.
		set {
			_menuEnabled = value;
			if(!_menuEnabled && openMenu != null) {
				openMenu.Close();
			}
		}
	}
	private bool _menuEnabled = true;

	protected FantasticMenu openMenu;
	protected FantasticMenu nextMenu;
	protected Stack<FantasticMenu> menuStack = new Stack<FantasticMenu>();

	/// <summary>
	/// Runs from 0 to 1 and is tweened by field name through Animate.To, so renaming the field
	/// breaks the fade.
	/// </summary>
	protected float alphaFade = 0f;
	/// <summary>
	/// Incremented when an open or close starts and decremented when it ends; Update ignores all
	/// keys while it is above 0.
	/// </summary>
	protected int transitioningMenus = 0;

	protected void Awake()
	{
		if(Instance == null) {
			Instance = this;
		}

		// activeSet starts as an empty struct with null prefabs, so the first UnloadSet inside
		// ActivateSet does nothing.
		LoadSet(FindMenuSet("Base"));
		ActivateSet(defaultSet);
	}

	protected IEnumerator Start()
	{
		// Wait until time is 1 to make sure all sceens are loaded and
		// awake and start have been run
		do {
			yield return null;
		} while(Time.timeScale != 1);

		// Show initial menu
		if(!string.IsNullOrEmpty(sceneMenu)) {
			OpenMenu(sceneMenu);
		}
	}

	public void ActivateSet(string name)
	{
		var set = FindMenuSet(name);
		// A set name that is not found returns an empty struct with a null setName, and the
		// current set stays loaded.
		if(set.setName == null) {
			return;
		}

		UnloadSet(activeSet);
		activeSet = set;
		LoadSet(activeSet);
	}

	protected MenuSet FindMenuSet(string name)
	{
		foreach(var set in menuSets) {
			if(set.setName.EqualsIgnoreCase(name)) {
				return set;
			}
		}
		// The default struct marks "not found" for the callers.
		return new MenuSet();
	}

	protected void LoadSet(MenuSet menuSet)
	{
		if(menuSet.menuPrefabs != null) {
			foreach(var menu in menuSet.menuPrefabs) {
				// Check if the menu already exists
				if(prefabMapping.ContainsKey(menu)) {
					continue;
				}

				// Create instance and save mapping
				var instance = Containers.CreateInstance(menu, gameObject);
				prefabMapping[menu] = instance;
			}
		}
	}

	protected void UnloadSet(MenuSet menuSet)
	{
		var baseSet = FindMenuSet("Base");
		if(menuSet.menuPrefabs != null) {
			foreach(var menu in menuSet.menuPrefabs) {
				// Check if the menu exists, and keep those of the Base set loaded
				if(!prefabMapping.ContainsKey(menu) || (baseSet.menuPrefabs != null && System.Array.IndexOf(baseSet.menuPrefabs, menu) >= 0)) {
					continue;
				}

				// Delete instance and remove mapping
				Destroy(prefabMapping[menu].gameObject);
				prefabMapping.Remove(menu);
			}
		}
	}

	public void OpenMenu(string menuName)
	{
		foreach(var menu in menus) {
			// The first registered menu that matches the name and passes its condition is opened;
			// any later matches are ignored.
			if(menu.MenuName.EqualsIgnoreCase(menuName) && menu.CheckCondition()) {
				menu.Open();
				return;
			}
		}
	}

	public void OnWillOpenMenu(FantasticMenu menu)
	{
		if(menu == openMenu) {
			// May happen when using UncloseableMenu
			return;
		}

		// Matched by the decrement in OnMenuOpen.
		transitioningMenus++;

		nextMenu = menu;

		// The old menu is stacked only when it is fully open, so Back can return to it.
		if(openMenu && openMenu.IsOpen && !openMenu.IsTransitioning) {
			menuStack.Push(openMenu);
			openMenu.Close();
		}

		// A null openMenu means the game was showing, not another menu; the background fades from
		// 0 to 1 over fadeOutDuration with realtime timing, because timeScale may be set to 0 just
		// below.
		if(openMenu == null) {
			SoundChannel.FadeChannels(fadeOutChannels, fadeOutDuration, 0);
			Animate.To(this, fadeOutDuration, "alphaFade", 1f)
				.Timing(TweenTiming.RealtimeNormal)
				.Ease(Easing.Linear);
		}

		if(nextMenu.pause) {
			Time.timeScale = 0;
		}
	}

	public void OnMenuOpen(FantasticMenu menu)
	{
		if(menu == openMenu) {
			// May happen when using UncloseableMenu
			return;
		}

		// Balances the increment in OnWillOpenMenu.
		transitioningMenus--;

		openMenu = menu;
		nextMenu = null;
	}

	public void OnWillCloseMenu(FantasticMenu menu)
	{
		if(openMenu != menu) {
			return;
		}

		transitioningMenus++;

		// Time is resumed only when this menu has the pause flag set and time is currently
		// stopped.
		if(openMenu.pause && Time.timeScale == 0) {
			Time.timeScale = 1;
		}

		// No next menu means the menu system is closing completely: the back stack is discarded
		// and the background and sound fade back in.
		if(nextMenu == null) {
			menuStack.Clear();
			SoundChannel.FadeChannels(fadeOutChannels, fadeInDuration, 1);
			Animate.To(this, fadeInDuration, "alphaFade", 0f)
				.Timing(TweenTiming.RealtimeNormal)
				.Ease(Easing.Linear);
		}
	}

	public void OnMenuClosed(FantasticMenu menu)
	{
		// Counted down even when the next menu has already opened (its fade-in being shorter
		// than this fade-out), or the keys would stay ignored.
		transitioningMenus--;

		if(openMenu != menu) {
			return;
		}

		openMenu = null;
	}

	public void OnMenuEvent(FantasticMenu menu, MenuEvent type)
	{
		// The sound name is the enum member name; for example, MenuEvent.Open plays "Open".
		Sound.Play(this, type.ToString("G"));
	}

	/// <summary>
	/// Returns true when it closed a menu or went back one step. It returns false when no menu is
	/// open, or when the stack is empty and the open menu is sceneMenu.
	/// </summary>
	public bool Back()
	{
		if(openMenu == null) {
			return false;
		}

		if(menuStack.Count == 0) {
			if(openMenu.MenuName.EqualsIgnoreCase(sceneMenu)) {
				return false;
			} else {
				openMenu.Close();
			}
		} else {
			// nextMenu is set before Close, so OnWillCloseMenu keeps the stack and does not fade
			// the background out.
			nextMenu = menuStack.Pop();
			openMenu.Close();
			nextMenu.Open();
		}
		return true;
	}

	protected void OnGUI()
	{
		GUI.depth = 100;

		// texutre is the field's actual name on BackgroundConfig.
		if(alphaFade > 0 && background.texutre != null) {
			var color = GUI.color;
			color.a = alphaFade;
			GUI.color = color;

			var guiColor = GUI.color;

			// The background colour is used with the fade's alpha, and the previous GUI colour is
			// restored after drawing.
			color = background.color;
			color.a = guiColor.a;
			GUI.color = color;

			var screenRect = new Rect(0, 0, Screen.width, Screen.height);
			GUI.DrawTexture(screenRect, background.texutre, ScaleMode.ScaleAndCrop);

			GUI.color = guiColor;
		}
	}

	protected void Update()
	{
		if(!MenuEnabled || Switch.Board.IsPaused || transitioningMenus > 0) {
			return;
		}
		foreach(var key in keys) {
			if(string.IsNullOrEmpty(key.key)) {
				continue;
			}
			bool isInputDown = false;
			if(key.key == "any") {
				// "any" only opens a menu; it is ignored while a menu is already showing.
				isInputDown = openMenu == null && (InputManager.AnyKeyDown() || Input.anyKeyDown);
			} else if(key.key == "default") {
				isInputDown = Switch.Board.GetKeyDown("MenuToggle");
			} else {
				isInputDown = Input.GetKeyDown(key.key);
			}

			if(isInputDown) {
				// Back is tried first, then closing the same menu as a toggle, and finally opening
				// the key's menu; Back returns false for the scene menu with an empty stack, so
				// that case falls through.
				if(openMenu != null && Back()) {
					OnMenuEvent(openMenu, MenuEvent.Return);
				} else if(openMenu != null && openMenu.MenuName == key.menu) {
					if(!openMenu.MenuName.EqualsIgnoreCase(sceneMenu)) {
						OnMenuEvent(openMenu, MenuEvent.Close);
						openMenu.Close();
					}
				} else {
					OnMenuEvent(openMenu, MenuEvent.Open);
					OpenMenu(key.menu);
				}
				// Only the first matching key is handled in each frame.
				break;
			}
		}
	}

}
