/*
 * Runs one screen of a game menu: it draws the entries centred on screen and moves the selection
 * from keyboard or gamepad input. It also cycles option values and runs the selected entry's
 * action. Each entry's behaviour comes from a shared MenuActionDef looked up in Awake. The menu
 * calls that definition's hooks when the menu opens, when the selection or an option changes, on
 * execute and on close. Opening and closing go through enabled: OnEnable fades in, and Close fades
 * out and then disables. FantasticMenuManager is told of each stage, and the transitioning flag
 * blocks input while a fade runs.
 */
using UnityEngine;
using System;
using System.Linq;

public class FantasticMenu : FantasticGUI
{	
	#region Types =====================================================
	
	[Serializable]
	public class MenuEntry
	{
		public string text;
		public MenuAction action;
		public string argument;
		public float padding;
		
		[NonSerialized]
		public MenuActionDef actionDef;
		[NonSerialized]
		public string[] options;
		[NonSerialized]
		public bool loopOptions;
		[NonSerialized]
		public int selectedOption;
		[NonSerialized]
		public string suffix;
		[NonSerialized]
		public float optionMaxWidth;
		[NonSerialized]
		public float optionWidth;
		[NonSerialized]
		public bool visible = true;
		
		public string Suffix
		{
			get
			{
				// Don't translate if the action tells us not to
				if (actionDef != null && !actionDef.Translate)
					return suffix;
				
				return suffix.Translate();
			}
		}
		
		public string GetOption(int index)
		{
			// Don't translate if the action tells us not to
			if (actionDef != null && !actionDef.Translate)
				return options[index];
				
			return options[index].Translate();
		}
	}
	
	[Serializable]
	public class BackgroundConfig
	{
		public Texture2D texutre;
		public Color color;
	}

	#endregion
	
	#region Delegates =================================================
	
	public event Action<FantasticMenu> OnMenuWillOpen;
	public event Action<FantasticMenu> OnMenuOpened;
	public event Action<FantasticMenu> OnMenuWillClose;
	public event Action<FantasticMenu> OnMenuClosed;
	
	#endregion
	
	#region Exposed Properties ========================================
	
	public string menuName;

	[Category("Styling")]
	public BackgroundConfig background;
	public bool pause = true;
	public Color fontColor = new Color(1f, 1f, 1f, 0.78f);
	
	[Category("Entries")]
	public MenuEntry[] entries;
	/// <summary>
	/// Static, so one padding value is shared by every menu; it is in line heights, not pixels.
	/// </summary>
	public static float entryPadding = 0.2f;
	
	[Category("Bottom")]
	public bool alignBottom = false;
	public float bottomPadding = 80f;
	[MultilineWrapped()]
	public string bottomText;
	
	#endregion
	
	#region Protected Variables =======================================

	protected string selectionCharacter = "*";
	protected float selectionSpacing = 10f;

	protected float repeatDelay = 0.4f;
	protected float repeatInterval = 0.1f;
	
	/// <summary>
	/// -1 means nothing is selected; the value survives closing, so a reopened menu keeps its last
	/// selection.
	/// </summary>
	protected int selected = -1;
	protected float selectionOffset;
	protected float lineHeight;
	
	protected GUIStyle entryStyle;
	protected GUIStyle optionStyle;
	
	protected bool transitioning = false;
	/// <summary>
	/// Set by Close so OnDisable knows the will-close notification has already been sent.
	/// </summary>
	protected bool closedNormally = false;
	
	/// <summary>
	/// Shared by every GetTempContent call to avoid allocating per measurement.
	/// </summary>
	private static GUIContent _tempContent = new GUIContent();
	
	#endregion
	
	#region Showing/Hiding ============================================

	private string lastMenuName;
	private string onlyMenuName;
	private string menuCondition;
	
	/// <summary>
	/// Splits menuName into a name and an optional trailing condition in brackets, e.g. "Pause [not
	/// MainMenu]" gives name "Pause" and condition "not MainMenu". Without a "[", or with the last
	/// "]" missing or placed before it, the whole string is the name and the condition stays null.
	/// </summary>
	private void ParseMenuname()
	{
		// Defaults
		onlyMenuName = null;
		menuCondition = null;

		// See if there is a condition at the end
		var openBracket = menuName.LastIndexOf("[");
		if (openBracket < 0)
		{
			onlyMenuName = menuName;
			return;
		}

		var closeBracket = menuName.LastIndexOf("]");
		if (closeBracket < 0 || closeBracket < openBracket)
		{
			onlyMenuName = menuName;
			return;
		}

		// Find the condition
		menuCondition = menuName
			.Substring(openBracket + 1, closeBracket - openBracket - 1)
			.Trim();

		// Find the menu name
		onlyMenuName = menuName.Substring(0, openBracket).Trim();
		
		lastMenuName = menuName;
	}
	
	public string MenuName
	{
		get
		{
			// Reparses when nothing has been parsed yet or menuName was changed since the last
			// parse.
			if (onlyMenuName == null || menuName != lastMenuName)
			{
				ParseMenuname();
			}
			return onlyMenuName;
		}
	}
	
	public string MenuCondition
	{
		get
		{
			if (menuCondition == null || menuName != lastMenuName)
			{
				ParseMenuname();
			}
			return menuCondition;
		}
	}
	
	public bool IsOpen
	{
		get
		{
			return enabled;
		}
	}
	
	public bool IsTransitioning
	{
		get
		{
			return transitioning;
		}
	}
	
	/// <summary>
	/// Matches the condition against the loaded level's name by case-insensitive substring, so
	/// "Intro" also matches a level named "Intro2". A leading "not " inverts the result: with
	/// condition "not Intro,Credits" and level "Intro2", the loop finds "Intro" and returns false.
	/// An empty condition always passes; a null name always fails.
	/// </summary>
	public bool CheckCondition()
	{
		if (MenuName == null)
			return false;

		if (string.IsNullOrEmpty(MenuCondition))
			return true;

		var lvl = Application.loadedLevelName;

		// Check for "not"
		var cond = MenuCondition;
		var invert = false;
		if (cond.StartsWith("not ", StringComparison.OrdinalIgnoreCase))
		{
			cond = cond.Substring(4);
			invert = true;
		}

		// Split comma separated levels
		var args = cond.Split(',');

		foreach (var level in args)
		{
			if (lvl.IndexOf(level, StringComparison.OrdinalIgnoreCase) >= 0)
				return !invert;
		}

		return invert;
	}
	
	public void Open()
	{
		enabled = true;
	}
	
	/// <summary>
	/// Marks the close as normal and blocks input, announces it, and only disables the component
	/// after the fade-out; that disable runs OnDisable for the rest of the closing sequence.
	/// </summary>
	public void Close()
	{
		closedNormally = true;
		transitioning = true;
		
		OnWillCloseMenu();
		
		FadeOut(FantasticMenuManager.Instance.fadeOutDuration, delegate() {
			enabled = false;
		});
	}
	
	/// <summary>
	/// Lets every action refill its options and visibility, then clears the base-class
	/// guiInitialized flag so the styles and measurements are set up again.
	/// </summary>
	public void Reload()
	{
		foreach (var entry in entries)
		{
			if (entry.actionDef != null)
				entry.actionDef.MenuOpened(this, entry);
		}
		
		guiInitialized = false;
	}
	
	#endregion
	
	#region Update GUI Methods ========================================
	
	/// <summary>
	/// The returned object is shared and overwritten by the next call, so it must be used right
	/// away.
	/// </summary>
	protected static GUIContent GetTempContent(string text)
	{
		_tempContent.text = text;
		_tempContent.image = null;
		return _tempContent;
	}

	/// <summary>
	/// Menus without a name are not registered with the manager.
	/// </summary>
	protected void Awake()
	{
		// Register the menu
		if (!string.IsNullOrEmpty(menuName))
			FantasticMenuManager.RegisterMenu(this);
			
		// Prepare the action definitions
		foreach (var entry in entries)
		{
			entry.actionDef = MenuActionDef.For(entry.action);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		
		closedNormally = false;
		// Input stays blocked until the fade-in callback clears this.
		transitioning = true;
		
		OnWillOpenMenu();
		
		// Let the actions prepare the state
		foreach (var entry in entries)
		{
			if (entry.actionDef != null)
				entry.actionDef.MenuOpened(this, entry);
		}
			
		// Select the first entry that is selectable
		if (selected < 0)
		{
			SelectNext(1);
		}
		
		// Fade in
		FadeIn(FantasticMenuManager.Instance.fadeInDuration, delegate() {
			transitioning = false;
			OnMenuOpen();
		});
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();

		if (!closedNormally)
			OnWillCloseMenu();
		
		transitioning = false;

		OnMenuClose();
			
		foreach (var entry in entries)
		{
			if (entry.actionDef != null)
				entry.actionDef.MenuClosed(this, entry);
		}
	}
	
	protected void OnDestroy()
	{
		// Unregister the menu
		if (!string.IsNullOrEmpty(menuName))
			FantasticMenuManager.UnregisterMenu(this);
	}

	protected virtual void OnWillOpenMenu()
	{
		FantasticMenuManager.Instance.OnWillOpenMenu(this);
		
		if (OnMenuWillOpen != null)
			OnMenuWillOpen(this);
	}
	
	protected virtual void OnMenuOpen()
	{
		FantasticMenuManager.Instance.OnMenuOpen(this);
		
		if (OnMenuOpened != null)
			OnMenuOpened(this);
	}
	
	protected virtual void OnWillCloseMenu()
	{
		FantasticMenuManager.Instance.OnWillCloseMenu(this);
		
		if (OnMenuWillClose != null)
			OnMenuWillClose(this);
	}

	protected virtual void OnMenuClose()
	{
		FantasticMenuManager.Instance.OnMenuClosed(this);
		
		if (OnMenuClosed != null)
			OnMenuClosed(this);
	}
	
	#endregion
	
	#region GUI methods ===============================================
	
	/// <summary>
	/// Builds the entry style with the current language's font and a size scaled by the language
	/// factor and guiScale, e.g. 24 × 1 × 1.5 rounds to 36. lineHeight is measured from a sample
	/// string. The option style copies it, aligned left, and each entry's option widths are
	/// measured here.
	/// </summary>
	protected override void SetupGUI()
	{
		base.SetupGUI();
		
		entryStyle = new GUIStyle(GUI.skin.label);
		entryStyle.alignment = TextAnchor.UpperCenter;
		entryStyle.font = Translations.CurrentFont;
		
		// Scale font size
		float fontSize = FantasticMenuManager.Instance.fontSize *
			Translations.CurrentFontSizeFactor *
			guiScale;
		entryStyle.fontSize = Mathf.RoundToInt(fontSize);
		
		selectionOffset = Translations.CurrentSelectionCharOffset;
		
		lineHeight = entryStyle.CalcSize(new GUIContent("Test")).y;
		
		optionStyle = new GUIStyle(entryStyle);
		optionStyle.alignment = TextAnchor.UpperLeft;
		
		foreach (var entry in entries)
		{
			if (entry.options != null)
			{
				entry.optionMaxWidth = 0f;
				for (int i = 0; i < entry.options.Length; i++)
				{
					var content = GetTempContent(entry.GetOption(i));
					var width = optionStyle.CalcSize(content).x;
					if (width > entry.optionMaxWidth)
						entry.optionMaxWidth = width;
					if (i == entry.selectedOption)
						entry.optionWidth = width;
				}
			}
		}
	}
	
	protected override void OnGUIScaleChanged()
	{
		Reload();
	}
	
	/// <summary>
	/// Sums the same padding and row heights that OnGUIMenu lays out. Each row is as tall as its
	/// text, or as its suffix or current option when that is taller. A fixed 16 is added at the
	/// end.
	/// </summary>
	protected float CalculateMenuHeight()
	{
		float height = 0;
		for (int i = 0; i < entries.Length; i++)
		{
			// Get the entry and check if it is visible
			var entry = entries[i];
			if (!entry.visible)
				continue;
			
			// Add padding
			if (entryPadding > 0 || entry.padding > 0)
				height += (entryPadding + entry.padding) * lineHeight * guiScale;
				
			// Add the text size
			var size = entryStyle.CalcSize(GetTempContent(entry.text.Translate()));
					
			var suffixText = entry.Suffix;
			if (suffixText != null)
			{
				var suffixSize = entryStyle.CalcSize(GetTempContent(suffixText));
				size.y = Mathf.Max(size.y, suffixSize.y);
			}
			else if (entry.options != null)
			{
				var optionSize = optionStyle.CalcSize(GetTempContent(entry.GetOption(entry.selectedOption)));
				size.y = Mathf.Max(size.y, optionSize.y);
			}
			
			height += size.y;
		}
		
		height += 16;
		
		return height;
	}
	
	/// <summary>
	/// Returns trigger unchanged so the result can be OR'd into a changed flag while the manager
	/// hears about the event.
	/// </summary>
	protected bool CheckAndTriggerEvent(bool trigger, MenuEvent type)
	{
		if (trigger)
			FantasticMenuManager.Instance.OnMenuEvent(this, type);
		return trigger;
	}
	
	/// <summary>
	/// Turns a held key into discrete presses. The first frame fires at once, because the timeout
	/// is 0 and lastTriggered starts at 0. The second fires after delay, and later ones every
	/// interval. With 0.4 and 0.1, holding fires at 0 s, 0.4 s, 0.5 s, 0.6 s and so on. Releasing
	/// resets the count.
	/// </summary>
	private struct KeyRepeat
	{
		public int count;
		public float lastTriggered;
		
		public bool Check(bool key, float delay, float interval)
		{
			if (!key)
			{
				count = 0;
				lastTriggered = 0;
				return false;
			}

			float timeout;
			if (count == 0)
			{
				timeout = 0f;
			}
			else if (count == 1)
			{
				timeout = delay;
			}
			else 
			{
				timeout = interval;
			}
			
			if (lastTriggered + timeout <= Time.realtimeSinceStartup)
			{
				count += 1;
				lastTriggered = Time.realtimeSinceStartup;
				return true;
			}
			
			return false;
		}
	}
	
	private KeyRepeat upRepeat, downRepeat, rightRepeat, leftRepeat, selectRepeat;
	
	protected override void OnGUI()
	{
		GUI.depth = 50;
		base.OnGUI();
		
		// The tint keeps the alpha GUI.color has at this point rather than the configured one, and
		// the old colour is restored afterwards.
		if (background.texutre != null)
		{
			var oldColor = GUI.color;
			var color = background.color;
			color.a = GUI.color.a;
			GUI.color = color;
			var bgRect = new Rect(0, 0, Screen.width, Screen.height);
			GUI.DrawTexture(bgRect, background.texutre, ScaleMode.ScaleAndCrop);
			GUI.color = oldColor;
		}
		
		// Flexible space before and after the entries centres the menu vertically unless
		// alignBottom drops the trailing space.
		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
			OnGUIBeforeMenu();
			OnGUIMenu();
			OnGUIAfterMenu();
		GUILayout.EndArea();
	}

	protected virtual void OnGUIBeforeMenu() {
		GUILayout.FlexibleSpace();
	}
	
	protected virtual void OnGUIMenu() {
		for (int i = 0; i < entries.Length; i++)
		{
			// Get the entry and check if it is visible
			var entry = entries[i];
			if (!entry.visible)
				continue;
				
			// Add some padding between all entries
			if (entryPadding > 0 || entry.padding > 0)
				GUILayout.Space((entryPadding + entry.padding) * lineHeight * guiScale);
			
			// See where this entry ends up being made
			Rect lastRect = new Rect();
			
			// Begin horizontal clipping
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			
			// Create the rect for selection control
			GUILayout.BeginHorizontal();
			
			// The option column is always optionMaxWidth wide. Leading space equal to its unused
			// part (max minus current option width) pads both sides equally, so text plus current
			// option stays centred.
			if (entry.options != null)
				GUILayout.Space(entry.optionMaxWidth - entry.optionWidth);
			
			GUILayout.Label(entry.text.Translate(), entryStyle);
			
			// Layout rects are only valid during Repaint, so lastRect stays empty in other events
			// and the width check below skips the indicator there.
			if (Event.current.type == EventType.Repaint)
				lastRect = GUILayoutUtility.GetLastRect();
				
			GUILayout.EndHorizontal();

			var suffixText = entry.Suffix;
			if (suffixText != null || entry.options != null)
			{
				GUILayout.Space(6f * guiScale);
				
				if (suffixText != null)
				{
					GUILayout.Label(suffixText, entryStyle);
					
					if (Event.current.type == EventType.Repaint)
						lastRect = lastRect.Encapsulate(GUILayoutUtility.GetLastRect());
				}

				if (entry.options != null)
				{
					// Draw the option
					GUILayout.BeginHorizontal( GUILayout.Width(entry.optionMaxWidth));
					GUILayout.Label(entry.GetOption(entry.selectedOption), optionStyle);
					
					if (Event.current.type == EventType.Repaint)
						lastRect = lastRect.Encapsulate(GUILayoutUtility.GetLastRect());
						
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
				}
			}
			
			GUILayout.FlexibleSpace();
				
			// End horizontal clipping
			GUILayout.EndHorizontal();

			// Render selection indicator
			if (selected == i && lastRect.width != 0)
			{
				var selectionSize = entryStyle.CalcSize(new GUIContent(selectionCharacter));
				var rect = new Rect(lastRect.x - selectionSize.x - selectionSpacing*guiScale,
				                    lastRect.y + selectionOffset * guiScale,
				                    selectionSize.x, selectionSize.y);
				GUI.Label(rect, selectionCharacter, entryStyle);
				
				rect = new Rect(lastRect.x + lastRect.width + selectionSpacing*guiScale,
				                 lastRect.y + selectionOffset * guiScale,
				                 selectionSize.x, selectionSize.y);
				GUI.Label(rect, selectionCharacter, entryStyle);
			}
		}
	}

	protected virtual void OnGUIAfterMenu() {
		
		if (!alignBottom)
			GUILayout.FlexibleSpace();
		
		// Add bottom text
		if (!string.IsNullOrEmpty(bottomText))
		{
			GUILayout.BeginHorizontal();
			
			GUILayout.FlexibleSpace();
			GUILayout.Label(InputManager.ReplaceInputNames(bottomText.Translate()), entryStyle, GUILayout.Width(Screen.width * 0.75f));
			GUILayout.FlexibleSpace();
			
			GUILayout.EndHorizontal();
		}
			
		// bottomPadding is in pixels, scaled by guiScale.
		GUILayout.Space(bottomPadding * guiScale);
	}
	
	#endregion
	
	#region Input handling ============================================
	
	protected void Update()
	{
		// No input is read while fading, with nothing selected, or while the input board is
		// paused.
		if (transitioning || selected < 0 || bellafen.Input.Switch.Board.IsPaused)
			return;
		
		bool changed = false;
		
		// Fetched before moves are handled, so cycling and select in this frame act on the entry
		// selected at the start of the frame.
		var entry = entries[selected];
		
		// Prepare the input map: the held state is read (for the repeats below) and used until
		// released, so a press the menu took doesn't act again in the game or the next level
		const bellafen.Input.OutputOptions options =
			bellafen.Input.OutputOptions.IgnoreUsage |
			bellafen.Input.OutputOptions.UseUntilRelease;
		
		var up = bellafen.Input.Switch.Board.GetBinary("MenuUp", options);
		var down = bellafen.Input.Switch.Board.GetBinary("MenuDown", options);
		var left = bellafen.Input.Switch.Board.GetBinary("MenuLeft", options);
		var right = bellafen.Input.Switch.Board.GetBinary("MenuRight", options);
		var select = bellafen.Input.Switch.Board.GetBinary("MenuSelect", options);
		
		// Add polled inputs (only gamepad)
		var shove = false;
		// Gamepad fallbacks are read only when no menu binding is active: the Walk axis past
		// BinaryCutoff counts as left or right, and PickupUse or Jump counts as select.
		if (!up && !down && !left && !right && !select)
		{
			var walk = bellafen.Input.Switch.Board.GetLinear("Walk", "Gamepad", options);
			right = (walk > bellafen.Input.Switch.Board.BinaryCutoff);
			left = (walk < -bellafen.Input.Switch.Board.BinaryCutoff);
			
			select |= bellafen.Input.Switch.Board.GetBinary("PickupUse", "Gamepad", options)
				   || bellafen.Input.Switch.Board.GetBinary("Jump", "Gamepad", options);
			
			// Only accept drop/shove for back command
			shove = bellafen.Input.Switch.Board.GetKeyDown("DropShove");
		}
		
		// Count repeats
		up = upRepeat.Check(up, repeatDelay, repeatInterval);
		down = downRepeat.Check(down, repeatDelay, repeatInterval);
		left = leftRepeat.Check(left, repeatDelay, repeatInterval);
		right = rightRepeat.Check(right, repeatDelay, repeatInterval);
		select = selectRepeat.Check(select, repeatDelay, repeatInterval);
		
		// Handle move
		if (up)
		{
			changed |= CheckAndTriggerEvent(SelectNext(-1), MenuEvent.Move);
		}
		
		if (down)
		{
			changed |= CheckAndTriggerEvent(SelectNext(1), MenuEvent.Move);
		}
		
		if (entry.options != null)
		{
			// Handle cycle
			if (left)
			{
				changed |= CheckAndTriggerEvent(SelectNextEntry(entry, -1), MenuEvent.Cycle);
			}
		
			if (right)
			{
				changed |= CheckAndTriggerEvent(SelectNextEntry(entry, 1), MenuEvent.Cycle);
			}
		}
		
		// Notify action definitions of changes
		if (changed)
		{
			foreach (var menuEntry in entries)
			{
				if (menuEntry.actionDef != null)
					menuEntry.actionDef.MenuChanged(this, menuEntry);
			}
		}
		
		// Select wins over shove; shove comes from GetKeyDown, so it never repeats.
		if (select)
		{
			// Execute action if possible
			if (selected >= 0 && selected < entries.Length)
			{
				CheckAndTriggerEvent(true, MenuEvent.Select);
				ExecuteAction(entry);
			}
		}
		else if (shove)
		{
			// Back
			FantasticMenuManager.Instance.Back();
		}
	}
	
	/// <summary>
	/// Steps in dir, wrapping around, until it reaches an entry that is visible and has an action
	/// other than None. For example, with 4 entries, stepping -1 from 0 gives -1 + 4 = 3. The loop
	/// runs entries.Length times, so every entry is tried once, ending back at the start. If none
	/// qualifies, the selection becomes -1. Returns whether the index changed, and notifies the old
	/// entry's action only in that case.
	/// </summary>
	protected bool SelectNext(int dir)
	{
		int previous = selected;

		// Search for valid menu entry
		bool found = false;
		for (int i = 0; i < entries.Length; i++)
		{
			// Go one entry up
			selected += dir;
			if (selected < 0)
				selected += entries.Length;
			else if (selected >= entries.Length)
				selected -= entries.Length;
			
			// Is the entry valid?
			if (entries[selected].action != MenuAction.None &&
				entries[selected].visible)
			{
				found = true;
				break;
			}
		}
		
		// If no valid entry could be found, deselect
		if (!found)
			selected = -1;
		
		// Notify action
		if (previous >= 0 && selected != previous && entries[previous].actionDef != null)
		{
			entries[previous].actionDef.MenuEntryDeselect(this, entries[previous]);
		}
		
		return (previous != selected);
	}
	
	/// <summary>
	/// Moves the option index by dir, clamping at the ends or wrapping when loopOptions is set.
	/// With 3 options at index 2 and dir +1, it goes to 0 if looping, else stays at 2. The action
	/// is told only if the index really changed.
	/// </summary>
	protected bool SelectNextEntry(MenuEntry entry, int dir)
	{
		int old = entry.selectedOption;
		entry.selectedOption += dir;
		
		if (entry.selectedOption < 0)
		{
			if (!entry.loopOptions)
				entry.selectedOption = 0;
			else
				entry.selectedOption = entry.options.Length - 1;
		}
		else if (entry.selectedOption > entry.options.Length - 1)
		{
			if (!entry.loopOptions)
				entry.selectedOption = entry.options.Length - 1;
			else
				entry.selectedOption = 0;
		}

		var changed = (entry.selectedOption != old);
		
		if (changed && entry.actionDef != null)
			entry.actionDef.MenuOptionSelect(this, entry);
			
		return changed;
	}
	
	/// <summary>
	/// Back, Close and OpenMenu are handled here directly, so for OpenMenu the mapped definition's
	/// Execute is not called; every other action goes to its definition.
	/// </summary>
	protected void ExecuteAction(MenuEntry entry)
	{
		if (entry.action == MenuAction.Back)
		{
			FantasticMenuManager.Instance.Back();
		}
		else if (entry.action == MenuAction.Close)
		{
			Close();
		}
		else if (entry.action == MenuAction.OpenMenu)
		{
			FantasticMenuManager.Instance.OpenMenu(entry.argument);
		}
		else if (entry.actionDef != null)
		{
			entry.actionDef.Execute(this, entry);
		}
	}
	
	#endregion
}
