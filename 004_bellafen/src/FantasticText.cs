/*
 * Shows on-screen hint text one entry at a time. Each instance joins a static list when it is
 * enabled or when a collider with the matching relation enters its trigger, and the last entry in
 * the list is the one displayed. When the top entry changes, the current text fades out before the
 * new one fades in. The text is translated and has input names substituted, using the gamepad
 * version when the input type is "Gamepad", and it is rebuilt when the input type, the bindings or
 * the language change. A text can hide itself when the entering wight executes a named action, and
 * it can destroy itself after being shown once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using bellafen.Input;
using Bellafen.Tweener;

public class FantasticText : FantasticGUI {

	public float fontSize;
	public Color fontColor;
	public Align alignment = Align.Bottom;
	public float delay;
	public float fadeIn;
	public float fadeOut;
	public int padding = 60;

	/// <summary>
	/// Compared case-insensitively with the type of each executed action.
	/// </summary>
	public string hideOnWightAction;
	public string triggerRelation = "Player";

	/// <summary>
	/// After fading out, the instance is removed from the list and its GameObject is destroyed.
	/// </summary>
	public bool triggerOnlyOnce;

	[MultilineWrapped]
	public string text;

	[MultilineWrapped]
	public string gamepadText;

	/// <summary>
	/// Used as a stack: the last element is the text that should be visible.
	/// </summary>
	protected static List<FantasticText> texts = new List<FantasticText>();
	/// <summary>
	/// The text being shown or fading out; it is replaced only once the fade-out finishes.
	/// </summary>
	protected static FantasticText current;

	protected GUIStyle textStyle;
	protected GUIStyle paddingStyle;
	protected EventHelper events;

	/// <summary>
	/// When this stays empty, Activate and Deactivate do nothing.
	/// </summary>
	protected string expandedText;

	protected static void Show(FantasticText text)
	{
		// A text already in the list is not added again.
		if(!texts.Contains(text)) {
			texts.Add(text);
			ApplyCurrent();
		}
	}

	protected static void Hide(FantasticText text)
	{
		// Hiding a text that is only waiting removes it without changing what is on screen.
		if(texts.Remove(text) && current == text) {
			ApplyCurrent();
		}
	}

	protected static void ApplyCurrent()
	{
		if(texts.LastOrDefault() == current) {
			return;
		}

		if(current != null) {
			// The top is read again after the fade, so a text added during the fade-out is the one
			// shown next.
			current.FadeOut(() => {
				current = texts.LastOrDefault();
				if(current != null) {
					current.FadeIn();
				}
			});
		} else {
			current = texts.LastOrDefault();
			if(current != null) {
				current.FadeIn();
			}
		}
	}

	protected void UpdateText()
	{
		if(InputManager.InputType == "Gamepad" && !string.IsNullOrEmpty(gamepadText)) {
			expandedText = InputManager.ReplaceInputNames(gamepadText.Translate());
		} else {
			expandedText = InputManager.ReplaceInputNames(text.Translate());
		}
	}

	protected void OnInputTypeChange(string type)
	{
		UpdateText();
	}

	protected void OnInputRemapped(IOutput output, bool success)
	{
		UpdateText();
	}

	protected override void OnLanguageChanged(string language)
	{
		base.OnLanguageChanged(language);
		UpdateText();
	}

	protected void FadeIn()
	{
		enabled = true;

		var fadeIn = this.fadeIn;
		// With a delay set, a zero fade-in is raised to float.Epsilon, so the call below gets a
		// nonzero duration and the returned tween can carry the delay.
		if(delay > 0 && fadeIn == 0) {
			fadeIn = float.Epsilon;
		}

		var tween = FadeIn(fadeIn);
		if(tween != null && delay > 0) {
			tween.Delay(delay);
		}
	}

	protected void FadeOut(System.Action onComplete = null)
	{
		FadeOut(fadeOut, () => {
			// Removed before onComplete runs, so the callback from ApplyCurrent does not pick this
			// text again.
			if(triggerOnlyOnce) {
				texts.Remove(this);
			}
			if(onComplete != null) {
				onComplete();
			}

			// Disabling stops OnGUI from drawing; FadeIn enables the component again.
			enabled = false;
			if(triggerOnlyOnce) {
				Destroy(gameObject);
			}
		});
	}

	protected override void SetupGUI()
	{
		base.SetupGUI();

		textStyle = new GUIStyle(GUI.skin.label);
		textStyle.alignment = TextAnchor.UpperCenter;
		textStyle.font = Translations.CurrentFont;
		// For example, fontSize 20, a font factor of 1.5 and guiScale 1 give 30.
		var fontSize = this.fontSize * Translations.CurrentFontSizeFactor * guiScale;
		textStyle.fontSize = Mathf.RoundToInt(fontSize);
		textStyle.normal.textColor = fontColor;

		var padding = Mathf.RoundToInt(this.padding * guiScale);
		paddingStyle = new GUIStyle();
		paddingStyle.padding = new RectOffset() {
			top = padding,
			right = padding,
			bottom = padding,
			left = padding
		};

	}

	protected override void OnGUI()
	{
		GUI.depth = 100;

		base.OnGUI();

		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

		GUILayout.BeginVertical(paddingStyle);

		// Flexible space above pushes the label down; Center gets space on both sides, and Top
		// gets space only below.
		if(alignment.Vertical() != Align.Top) {
			GUILayout.FlexibleSpace();
		}

		GUILayout.BeginHorizontal();

		if(alignment.Horizontal() != Align.Left) {
			GUILayout.FlexibleSpace();
		}

		GUILayout.Label(expandedText, textStyle);

		if(alignment.Horizontal() != Align.Right) {
			GUILayout.FlexibleSpace();
		}

		GUILayout.EndHorizontal();

		if(alignment.Vertical() != Align.Bottom) {
			GUILayout.FlexibleSpace();
		}

		GUILayout.EndVertical();

		GUILayout.EndArea();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		InputManager.OnInputTypeChange += OnInputTypeChange;
		Switch.Board.OnRemappingComplete += OnInputRemapped;

		UpdateText();
		// FadeIn sets enabled, which runs this again; Show ignores the duplicate.
		Activate();
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		InputManager.OnInputTypeChange -= OnInputTypeChange;
		Switch.Board.OnRemappingComplete -= OnInputRemapped;
	}

	public void Activate()
	{
		if(!string.IsNullOrEmpty(expandedText)) {
			Show(this);
		}
	}
	public void Deactivate()
	{
		if(!string.IsNullOrEmpty(expandedText)) {
			Hide(this);
		}
	}

	protected void OnTriggerEnter(Collider collider)
	{
		// The text is built on demand in case OnEnable has not yet filled it.
		if(string.IsNullOrEmpty(expandedText)) {
			UpdateText();
		}
		if(!string.IsNullOrEmpty(expandedText)
		   && Relations.Is(collider.gameObject, triggerRelation)) {
			Activate();

			if(!string.IsNullOrEmpty(hideOnWightAction)) {
				// The wight is found on the collider's physics root; its events helper is kept so
				// the handler can be detached on exit.
				var wight = collider.PhysicsRoot().GetComponent<WightCore>();
				if(wight != null) {
					events = wight.GetHelper<EventHelper>();
					events.Consume<ExecuteActionEventArgs>("EXECUTE_ACTION", OnExecuteAction);
				}
			}
		}
	}
	
	protected void OnTriggerExit(Collider collider)
	{
		if(!string.IsNullOrEmpty(expandedText)
		   && Relations.Is(collider.gameObject, triggerRelation)) {
			Deactivate();
			if(events != null) {
				events.Consume<ExecuteActionEventArgs>("EXECUTE_ACTION", OnExecuteAction, false);
			}
		}
	}

	protected void OnExecuteAction(object sender, ExecuteActionEventArgs args)
	{
		// Calls Hide directly, so the text stays out of the list until the trigger is entered
		// again.
		if(args.Action.Type.EqualsIgnoreCase(hideOnWightAction)) {
			Hide(this);
		}
	}

}
