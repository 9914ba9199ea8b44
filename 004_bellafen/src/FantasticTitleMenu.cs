/*
 * Draws a title texture above the menu. The first time the menu opens, it can hold the menu area
 * empty, grow a blank spacer to the menu's final height, and then fade the real menu in.
 * tweenMenuHeight steers OnGUIMenu between these: OnEnable arms it, OnMenuOpen starts
 * OpenCoroutine, and the coroutine clears firstTime at its end, so the sequence runs only once per
 * component.
 */
using UnityEngine;
using System.Collections;
using Bellafen.Tweener;

public class FantasticTitleMenu : FantasticMenu {
	[Category("Title")]
	public Texture2D titleTexture;
	public float titleTextureScale;

	public float titlePadding;
	public float titleStayDuration;
	public float titleLiftDuration;

	protected bool firstTime = true;

	/// <summary>
	/// Values of 0 or more are the spacer height in pixels that replaces the menu; -1 means the
	/// real menu is drawn.
	/// </summary>
	protected float tweenMenuHeight = -1;
	protected Color menuColor = Color.white;

	protected override void OnEnable() {
		base.OnEnable();

		if(firstTime) {
			// The spacer is armed only when there is an intro to show; with both durations at 0
			// the menu is drawn straight away.
			if(titleStayDuration > 0 || titleLiftDuration > 0) {
				tweenMenuHeight = 0;
			}
		}
	}

	protected override void OnMenuOpen() {
		base.OnMenuOpen();

		if(firstTime) {
			if(titleStayDuration > 0 || titleLiftDuration > 0) {
				StartCoroutine(OpenCoroutine());
			}
		}
	}

	protected IEnumerator OpenCoroutine() {
		transitioning = true;
		
		if(titleStayDuration > 0) {
			yield return Wait.ForRealSeconds(this, titleStayDuration);
		}

		if(titleLiftDuration > 0) {
			// The target matches the height the padded menu will take, so swapping the spacer for
			// the menu causes no jump. For example, titlePadding 1, lineHeight 20 and guiScale 2
			// add 40 to the measured menu height.
			var height = CalculateMenuHeight() + titlePadding * lineHeight * guiScale;

			// The tweened fields are named by string here, so renaming tweenMenuHeight or
			// menuColor means changing these strings as well.
			yield return this.To(titleLiftDuration, "tweenMenuHeight", height)
				.Ease(Easing.QuadraticInOut)
				.Timing(TweenTiming.FixedUpdate | TweenTiming.RealTime)
				.WaitForEndOfTween();
		}

		tweenMenuHeight = -1;

		// The menu reappears fully transparent before fading to white.
		menuColor = new Color(1, 1, 1, 0);

		yield return this.To(FantasticMenuManager.Instance.fadeInDuration, "menuColor", Color.white)
			.Ease(Easing.Linear)
			.Timing(TweenTiming.FixedUpdate | TweenTiming.RealTime)
			.WaitForEndOfTween();

		firstTime = false;
		transitioning = false;
	}

	protected override void OnGUIBeforeMenu() {
		base.OnGUIBeforeMenu();
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();

		var argSize = titleTexture.height * titleTextureScale * guiScale;
		var rect = GUILayoutUtility.GetRect(Screen.width, argSize);
		GUI.DrawTexture(rect, titleTexture, ScaleMode.ScaleToFit);
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

	protected override void OnGUIMenu() {
		if(tweenMenuHeight >= 0) {
			GUILayout.Space(tweenMenuHeight);

		} else {
			GUILayout.Space(titlePadding * lineHeight * guiScale);

			var color = GUI.color;
			// GUI.color is overridden only during the fade and restored after base drawing, so
			// later GUI code is unaffected.
			if(menuColor.a < 1) {
				GUI.color = menuColor;
			}
			base.OnGUIMenu();
			GUI.color = color;
		}
	}

	protected override void OnGUIAfterMenu() {
		base.OnGUIAfterMenu();
	}
}
