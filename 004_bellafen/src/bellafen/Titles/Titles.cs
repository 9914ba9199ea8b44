using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace bellafen.Titles {
	/// <summary>
	/// Titles extensions.
	/// </summary>
	public static class TitlesExtensions {
		/// <summary>
		/// Convert fragment attributes to an object.
		/// </summary>
		/// <remarks>
		/// If the object is not assignable from an attribute, a warning
		/// is emitted to the log.
		/// The (incomplete) object is returned even if there are errors.
		/// </remarks>
		public static T ToObject<T>(this IDictionary dict) where T : new() {
			bool success;
			return ToObject<T>(dict, out success);
		}

		private static string[] trueValues = new string[] { "true", "yes", "1", "please" };

		/// <summary>
		/// Convert fragment attributes to an object.
		/// </summary>
		/// <remarks>
		/// If the object is not assignable from an attribute, a warning
		/// is emitted to the log.
		/// The (incomplete) object is returned even if there are errors.
		/// </remarks>
		public static T ToObject<T>(this IDictionary dict, out bool success) where T : new() {
			T instance = new T();

			success = Deserialize(dict, instance);

			return instance;
		}

		/// <summary>
		/// Deserialize dictionary to arbitrary object via reflection.
		/// </summary>
		public static bool Deserialize(this IDictionary dict, object instance) {
			if (instance == null) {
				return false;
			}

			bool noErrors = true;
			// Every error clears noErrors, but the loop continues, so one bad entry does not stop
			// the others from being set.
			var logError = new ErrorHandler((m, a) => { noErrors = false; Debug.LogError(string.Format(m, a)); });

			var type = instance.GetType();
			foreach (DictionaryEntry entry in dict) {
				var name = (string)entry.Key;
				// Only public instance fields can be set; properties and unknown keys are warned
				// about and skipped without counting as errors.
				var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
				if (field == null) {
					Debug.LogWarning(string.Format("Ignoring '{0}': No matching field found.", name));
					continue;
				}

				var obj = entry.Value;
				if (obj == null) {
					// Null can go only to reference-type fields; for a value-type field the error
					// is logged and the field keeps its default.
					if (!field.FieldType.IsValueType) {
						field.SetValue(instance, obj);
					} else {
						logError("Cannot deseriaize 'null' to field '{0}' of value type '{1}'.", field.Name, field.FieldType.Name);
					}
					continue;
				}

				var objType = obj.GetType();

				// Test assigning via reflection first
				if (field.FieldType.IsAssignableFrom(objType)) {
					field.SetValue(instance, obj);
					continue;
				}

				// Implement conversions
				if (objType == typeof(string)) {
					var str = (string)obj;
					if (field.FieldType == typeof(bool)) {
						// Any other string, including an empty one, gives false; the match ignores
						// case and surrounding spaces.
						var b = trueValues.Contains(str.Trim(), StringComparer.OrdinalIgnoreCase);
						field.SetValue(instance, b);
						continue;
					}
					if (field.FieldType == typeof(float)) {
						float f;
						// The parse uses the invariant culture, so a period is the decimal separator
						// whatever the system locale.
						if (!float.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out f)) {
							logError("Failed to parse string value '{0}' to float for field '{1}'", str, field.Name);
						} else {
							field.SetValue(instance, f);
						}
						continue;
					}
					if (field.FieldType == typeof(int)) {
						int i;
						if (!int.TryParse(str, out i)) {
							logError("Failed to parse string value '{0}' to int for field '{1}'", str, field.Name);
						} else {
							field.SetValue(instance, i);
						}
						continue;
					}
					if (field.FieldType.IsEnum) {
						try {
							// Enum names match without regard to case; a bad name is logged and
							// the field keeps its default.
							var e = Enum.Parse(field.FieldType, str, true);
							field.SetValue(instance, e);
						} catch {
							logError("Failed to parse enum value '{0}' to int for field '{1}'", str, field.Name);
						}
						continue;
					}
				}

				logError("Cannot deserialize value of type '{0}' to field '{1}' of type '{2}'.", objType.Name, field.Name, field.FieldType.Name);
			}

			return noErrors;
		}

		private delegate void ErrorHandler(string message, params object[] args);

		/// <summary>
		/// Create a GameObject with a Rect Transform.
		/// </summary>
		public static T CreateUIElement<T>(string name, Transform parent = null) where T : Component {
			// The RectTransform is added together with the component, so the object is a UI
			// element from the start.
			var go = new GameObject(name, new Type[] { typeof(RectTransform), typeof(T) });
			if (parent != null) {
				// Passing false for worldPositionStays keeps the local layout values instead of
				// keeping the world position.
				go.transform.SetParent(parent, false);
			}
			return go.GetComponent<T>();
		}
	}

	/// <summary>
	/// Base type for attributes on display tags.
	/// </summary>
	public abstract class DisplayAttributesBase {
		/// <summary>
		/// Which display renderer to use.
		/// </summary>
		public string display;

		/// <summary>
		/// Overall time to wait after the display.
		/// </summary>
		public float wait = 0f;

		/// <summary>
		/// Time to wait before the actual display starts.
		/// </summary>
		public float waitBefore = -1f;
		public float WaitBefore {
			// Any negative value, -1 by default, means unset and falls back to wait.
			get { return waitBefore < 0f ? wait : waitBefore; }
		}

		/// <summary>
		/// Time to wait after the display has ended.
		/// </summary>
		public float waitAfter = -1f;
		public float WaitAfter {
			get { return waitAfter < 0f ? wait : waitAfter; }
		}

		/// <summary>
		/// Whether to allow skipping this display.
		/// </summary>
		public bool skip = false;

		/// <summary>
		/// Keys that are checked for skip input.
		/// </summary>
		public string skipKeys = "Escape";

		/// <summary>
		/// Skip is only allowed after this number of seconds.
		/// </summary>
		/// <remarks>
		/// This has the effect of preventing fast-forwarding an entire
		/// sequence by holding the skip key.
		/// </remarks>
		public float skipOnlyAfter = 0f;

		/// <summary>
		/// Skipping only ends this chapter instead of skipping to the end.
		/// </summary>
		public bool skipToNextChapter = false;

		/// <summary>
		/// Called after the attributes have been set
		/// </summary>
		public virtual void Load() {
		}
	}

	/// <summary>
	/// A display tag that renders fragments on a Canvas.
	/// </summary>
	public abstract class ChapterDisplayBase<TAttrs> : IChapterDispaly where TAttrs : DisplayAttributesBase, new() {

		/// <summary>
		/// @bellafen/titles display tag identifier
		/// </summary>
		public abstract string Identifier { get; }

		public event EventHandler OnChapterStart;
		public event EventHandler<ChapterEndEventargs> OnChapterEnd;


		protected Chapter chapter;
		protected TAttrs attributes;
		protected IDisplayState state;
		protected Canvas canvas;
		protected CanvasGroup mainGroup;
		protected UnityEngine.UI.VerticalLayoutGroup mainLayout;
		protected bool skipped = false;
		protected bool ended = false;
		protected bool after = false;
		protected uint fadeId = 0;

		/// <summary>
		/// Create UI for the display tag.
		/// </summary>
		public virtual void Display(Chapter chapter, IDisplayState state) {
			this.chapter = chapter;
			this.state = state;
			ended = after = skipped = false;

			// Copy global fragment attributes
			foreach (var pair in state.GlobalAttributes) {
				// Chapter attributes take priority; a global value fills in only keys the chapter
				// did not set. The chapter dictionary is changed in place.
				if (!chapter.attributes.ContainsKey(pair.Key)) {
					chapter.attributes[pair.Key] = pair.Value;
				}
			}
			
			bool success;
			attributes = chapter.attributes.ToObject<TAttrs>(out success);
			// Parsing errors are logged but the display still runs with whatever fields were set
			// and the rest left at defaults.
			if (!success) {
				Debug.LogError(string.Format("Errors parsing attributes for chapter with display '{0}' ({1}).",
					Identifier, chapter.attributes.Select(p => p.Key + " = '" + p.Value + "' ").Join(", ")));
			}
			// Load runs after the global attributes are merged, so it sees the final values.
			attributes.Load();

			// Setup UI
			canvas = TitlesExtensions.CreateUIElement<Canvas>("Canvas");

			canvas.renderMode = RenderMode.ScreenSpaceOverlay;
			canvas.pixelPerfect = true;

			var scaler = canvas.gameObject.AddComponent<UnityEngine.UI.CanvasScaler>();
			scaler.uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scaler.screenMatchMode = UnityEngine.UI.CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
			// A match value of 1 scales by height only, so a 1200-unit-high reference fills the
			// screen height whatever the width.
			scaler.matchWidthOrHeight = 1f;
			scaler.referenceResolution = new Vector2(1920, 1200);

			mainGroup = canvas.gameObject.AddComponent<CanvasGroup>();

			mainLayout = TitlesExtensions.CreateUIElement<UnityEngine.UI.VerticalLayoutGroup>("Main", canvas.transform);
			mainLayout.childAlignment = TextAnchor.MiddleCenter;
			mainLayout.childForceExpandWidth = mainLayout.childForceExpandHeight = false;

			var rectTransform = (RectTransform)mainLayout.transform;
			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.one;
			rectTransform.sizeDelta = Vector2.zero;

			if (attributes.skip) {
				// The skip check runs as its own coroutine next to the main one, so input is still
				// read during waits and fades.
				state.Host.StartCoroutine(SkipCoroutine());
			}
			Koroutine.Start(state.Host, MainCoroutine());
		}

		/// <summary>
		/// Stop the display immediately.
		/// </summary>
		/// <remarks>
		/// OnChapterEnd won't be called.
		/// </remarks>
		public virtual void Stop() {
			// Setting ended stops running fades and the scroll loop; setting skipped makes the
			// coroutines stop at their next check, so neither raises OnChapterEnd.
			skipped = ended = true;
			CleanUp();
		}

		/// <summary>
		/// Checks for skip key inputs.
		/// </summary>
		protected IEnumerator SkipCoroutine() {
			var thisChapter = chapter;
			// Keys are split on spaces; each name is tried as a Unity KeyCode first, then as an
			// InputName, and names matching neither are logged and dropped.
			var keyNames = attributes.skipKeys.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			var keys = new List<KeyCode>(keyNames.Length);
			var inputNames = new List<InputName>(keyNames.Length);
			foreach (var name in keyNames) {
				try {
					keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
				} catch {
					try {
						inputNames.Add((InputName)Enum.Parse(typeof(InputName), name, true));
					} catch {
						Debug.LogError("Failed to parse skip key: "+name);
					}
				}
			}
			// With no usable key, skipping is turned off for this chapter.
			if (keys.Count == 0 && inputNames.Count == 0) {
				yield break;
			}

			// Wait for a while before allowing skipping
			if (attributes.skipOnlyAfter > 0) {
				yield return Wait.ForUnscaledSeconds(state.Host, attributes.skipOnlyAfter);
			}

			while (!skipped && !ended && chapter == thisChapter) {
				foreach (var k in keys) {
					if (UnityEngine.Input.GetKeyDown(k)) {
						skipped = true;
						break;
					}
				}
				if (!skipped) {
					foreach (var inp in inputNames) {
						if (bellafen.Input.Switch.Board.GetKeyDown(InputManager.inputNames[inp])) {
							skipped = true;
							break;
						}
					}
				}
				// The after flag is set before the main coroutine enters AfterCoroutine, so a skip
				// during the after phase does not start a second AfterCoroutine that would raise
				// OnChapterEnd twice.
				if (skipped && !after) {
					Koroutine.Start(state.Host, AfterCoroutine());
				}
				yield return null;
			}
		}

		/// <summary>
		/// The main coroutine of the display tag.
		/// </summary>
		protected IEnumerator MainCoroutine() {
			yield return BeforeCoroutine();
			// Once skipped, AfterCoroutine is run by SkipCoroutine instead, so the main coroutine
			// must stop here rather than run its own after phase.
			if (skipped) yield break;
			yield return DisplayCoroutine();
			if (skipped) yield break;
			after = true;
			yield return AfterCoroutine();
			if (skipped) yield break;
		}

		/// <summary>
		/// Wait before display, like fading in.
		/// </summary>
		protected virtual IEnumerator BeforeCoroutine() {
			TriggerOnChapterStart();

			yield return Wait.ForUnscaledSeconds(state.Host, attributes.WaitBefore);
		}

		/// <summary>
		/// Display the main content.
		/// </summary>
		protected virtual IEnumerator DisplayCoroutine() {
			yield break;
		}

		/// <summary>
		/// Wait after display, like fading out.
		/// </summary>
		protected virtual IEnumerator AfterCoroutine() {
			if (!skipped) {
				yield return Wait.ForUnscaledSeconds(state.Host, attributes.WaitAfter);
			}

			ended = true;
			// Only a skip on a chapter without skipToNextChapter asks the listener to skip to the
			// end; a normal end or a chapter-only skip passes false.
			TriggerOnChapterEnd(skipped && !attributes.skipToNextChapter);
		}

		/// <summary>
		/// Fade display to a target alpha.
		/// </summary>
		protected IEnumerator FadeTo(float targetAlpha, float duration) {
			// A zero or negative duration sets the target alpha at once, without a fade.
			if (mainGroup.alpha == targetAlpha) yield break;
			if (duration <= 0f) {
				++fadeId;
				mainGroup.alpha = targetAlpha;
				yield break;
			}

			// Each fade takes a new id; an older fade still looping sees the id change, stops, and
			// leaves alpha to the newest fade.
			var thisId = ++fadeId;

			float startTime = Time.unscaledTime;
			float startAlpha = mainGroup.alpha;

			float alphaDiff = targetAlpha - startAlpha;

			float pos;
			do {
				pos = Mathf.Clamp01((Time.unscaledTime - startTime) / duration);

				mainGroup.alpha = startAlpha + alphaDiff * pos;

				yield return null;
			} while (pos < 1 && !ended && thisId == fadeId);

			// mainGroup is null after CleanUp destroyed the canvas, so the final alpha is set only
			// while the UI still exists and this fade is still the latest.
			if (mainGroup != null && thisId == fadeId) {
				mainGroup.alpha = targetAlpha;
			}
		}

		protected void TriggerOnChapterStart() {
			if (OnChapterStart != null) {
				OnChapterStart(this, EventArgs.Empty);
			}
		}

		protected void TriggerOnChapterEnd(bool skipToEnd) {
			// The canvas is destroyed before the event is raised, so a handler that starts the
			// next chapter finds no leftover UI from this one.
			CleanUp();
			if (OnChapterEnd != null) {
				OnChapterEnd(this, new ChapterEndEventargs(skipToEnd));
			}
		}

		/// <summary>
		/// Create a canvas line from fragments.
		/// </summary>
		protected RectTransform CreateLine(Fragment[] frags, ref int i) {

			// Create horizontal layout if there are more than one fragments
			RectTransform lineRect = null;
			// A horizontal group is made only when the next fragment is not a NEWLINE; a single
			// fragment is returned bare as the line.
			if (i+1 < frags.Length && frags[i+1].type != "NEWLINE") {
				var lineLayout = TitlesExtensions.CreateUIElement<UnityEngine.UI.HorizontalLayoutGroup>("Horizontal");
				lineLayout.childAlignment = UnityEngine.TextAnchor.UpperCenter;
				lineLayout.childForceExpandHeight = lineLayout.childForceExpandWidth = false;
				lineRect = lineLayout.GetComponent<RectTransform>();
			}

			// This advances i past the line's fragments and stops on the NEWLINE, which the
			// caller's i++ then steps over.
			while (i < frags.Length && frags[i].type != "NEWLINE") {
				IFragmentDisplay disp;
				if (state.FragmentDisplays.TryGetValue(frags[i].type, out disp)) {
					var rect = disp.Create(frags[i], state);
					if (rect == null) {
						// Nothing created, skip
					} else if (lineRect != null) {
						rect.SetParent(lineRect, false);
					} else {
						// If the first fragment fails to create, a later fragment's rect becomes
						// the line; a line whose every fragment fails or is unknown returns null.
						lineRect = rect;
					}
				} else {
					// Invalid tag, skip
				}

				i += 1;
			}

			return lineRect;
		}

		protected void CleanUp() {
			if (canvas != null) {
				GameObject.Destroy(canvas.gameObject);
			}
			canvas = null;
			mainGroup = null;
			mainLayout = null;

			chapter = null;
			state = null;
		}
	}

	/// <summary>
	/// Attribtues for fading display.
	/// </summary>
	public class FadingDisplayAttributes : DisplayAttributesBase {

		/// <summary>
		/// Default fade length for both in and out
		/// </summary>
		public float fade = 2f;

		/// <summary>
		/// Fade in length.
		/// </summary>
		public float fadeIn = -1f;
		public float FadeIn {
			// A negative fadeIn or fadeOut falls back to fade, so fade 2 with fadeOut 0.5 gives a
			// 2 second fade-in and a 0.5 second fade-out.
			get { return fadeIn < 0 ? fade : fadeIn; }
		}

		/// <summary>
		/// Fade out length.
		/// </summary>
		public float fadeOut = -1f;
		public float FadeOut {
			get { return fadeOut < 0 ? fade : fadeOut; }
		}

		/// <summary>
		/// How long to hold the text.
		/// </summary>
		public float hold = 5f;
	}

	/// <summary>
	/// A display tag that renders fragments on a Canvas and fades them in and out.
	/// </summary>
	/// <remarks>
	/// Identifier is "fade".
	/// 
	/// Attributes:
	/// - wait, skip, skipKeys, skipOnlyAfter: see DisplayAttributesBase
	/// - fade (float, 2): Default value for fadeIn and fadeOut
	/// - fadeIn (float): Seconds to fade in
	/// - fadeOut (float): Seconds to fade out
	/// - hold (float, 5): Seconds to hold the text
	/// </remarks>
	public class FadingDisplay : ChapterDisplayBase<FadingDisplayAttributes> {

		/// <summary>
		/// @bellafen/titles display tag identifier
		/// </summary>
		public override string Identifier {
		    get { return "fade"; }
		}

		public override void Display(Chapter chapter, IDisplayState state) {
			base.Display(chapter, state);

			var frags = chapter.fragments;
			for (int i = 0; i < frags.Length; i++) {
				var lineTrans = CreateLine(frags, ref i);
				if (lineTrans != null) {
					lineTrans.SetParent(mainLayout.transform, false);
				}
			}
			// Alpha starts at 0 so nothing shows before the fade-in; BeforeCoroutine waits
			// WaitBefore and then fades to 1.
			mainGroup.alpha = 0f;
		}

		protected override IEnumerator BeforeCoroutine() {
			yield return base.BeforeCoroutine();

			yield return FadeTo(1, attributes.FadeIn);
		}

		protected override IEnumerator DisplayCoroutine() {
			yield return Wait.ForUnscaledSeconds(state.Host, attributes.hold);
		}

		protected override IEnumerator AfterCoroutine() {
			yield return FadeTo(0, attributes.FadeOut);

			yield return base.AfterCoroutine();
		}
	}

	/// <summary>
	/// Attributes for scrolling display.
	/// </summary>
	public class ScrollingDisplayAttributes : DisplayAttributesBase {

		/// <summary>
		/// Scrolling speed in pixels/second.
		/// </summary>
		public float speed = 0f;

		/// <summary>
		/// The number of seconds to take when fading out the display when
		/// the display was skipped.
		/// </summary>
		public float skipFadeOut = 1f;
	}

	/// <summary>
	/// Scrolling display.
	/// </summary>
	public class ScrollingDisplay : ChapterDisplayBase<ScrollingDisplayAttributes> {

		/// <summary>
		/// @bellafen/titles display tag identifier
		/// </summary>
		public override string Identifier {
			get { return "scroll"; }
		}

		public override void Display(Chapter chapter, IDisplayState state) {
			base.Display(chapter, state);

			// Crappy texts like pixel alignment
			canvas.pixelPerfect = false;

			// Create lines
			var frags = chapter.fragments;
			for (int i = 0; i < frags.Length; i++) {
				var lineTrans = CreateLine(frags, ref i);
				if (lineTrans != null) {
					lineTrans.SetParent(mainLayout.transform, false);
				}
			}

			// Position layout at bottom and keep non-scaling
			var layoutRect = (RectTransform)mainLayout.transform;
			var canvasRect = (RectTransform)canvas.transform;
			layoutRect.anchorMax = layoutRect.anchorMin = new Vector2(0.5f, 0.5f);
			layoutRect.sizeDelta = canvasRect.sizeDelta;
			// The layout starts one full canvas height below the centre, so the first line comes
			// in from the bottom edge.
			layoutRect.localPosition = new Vector3(0, -canvasRect.sizeDelta.y, 0f);

			// Alpha stays 0 until DisplayCoroutine has the real layout height, so nothing shows
			// during the layout rebuild.
			mainGroup.alpha = 0f;
		}

		protected override IEnumerator BeforeCoroutine() {
			yield return base.BeforeCoroutine();
		}

		protected override IEnumerator DisplayCoroutine() {
			var layoutRect = (RectTransform)mainLayout.transform;
			var canvasRect = (RectTransform)canvas.transform;

			// Wait for layout to rebuild
			while (mainLayout.preferredHeight == 0 && !ended) {
				yield return null;
			}

			mainGroup.alpha = 1f;
			var position = 0f;
			// Scrolling stops once the layout's bottom offset reaches its preferred height. For
			// example, content 3000 units high at speed 100 takes 30 seconds plus the time to
			// cross the screen height.
			while (!ended && layoutRect.localPosition.y < mainLayout.preferredHeight) {
				if (bellafen.Input.Switch.Board.GetBinary("MenuDown")) {
					// Holding MenuDown scrolls five times faster. With speed 0, the default, the
					// position never changes and the chapter only ends by a skip or Stop.
					position += Time.unscaledDeltaTime * attributes.speed * 5;
				} else {
					position += Time.unscaledDeltaTime * attributes.speed;
				}
				// The size and start position are set again every frame from the canvas, so a
				// change in screen size while scrolling keeps the layout one screen below its
				// start.
				layoutRect.sizeDelta = canvasRect.sizeDelta;
				layoutRect.localPosition = new Vector3(0, -canvasRect.sizeDelta.y + position, 0f);
				yield return null;
			}
		}

		protected override IEnumerator AfterCoroutine() {
			if (skipped) {
				yield return FadeTo(0, attributes.skipFadeOut);
			}

			yield return base.AfterCoroutine();
		}
	}

	/// <summary>
	/// Base class for fragment display attributes.
	/// </summary>
	public abstract class FragmentAttributesBase {
		/// <summary>
		/// Called after the attribtues have been set.
		/// Return true if the attribtues are valid.
		/// </summary>
		/// <example>
		/// If the fragment requires a texture, it can be loaded here and cast into
		/// the main argument.
		/// </example>
		public virtual bool Load(IDisplayState state) {
			return true;
		}
	}

	public abstract class FragmentBase<TAttrs> : IFragmentDisplay where TAttrs : FragmentAttributesBase, new() {

		public abstract string Identifier { get; }

		public object ParseAttributes(Fragment fragment, IDisplayState state) {
			bool success;
			var attributes = fragment.attributes.ToObject<TAttrs>(out success);
			if (!success) {
				Debug.LogError(string.Format("Errors parsing attributes for fragment '{0}' ({1}).",
					fragment.type, fragment.attributes.Select(p => p.Key + " = '" + p.Value + "' ").Join(", ")));
			}
			// A fragment whose Load fails gets null, and Create then returns null for it, so it is
			// left out of its line.
			if (attributes.Load(state)) {
				return attributes;
			} else {
				return null;
			}
		}

		public RectTransform Create(Fragment fragment, IDisplayState state) {
			if (fragment.attributeObj != null) {
				return Create(fragment, (TAttrs)fragment.attributeObj, state);
			} else {
				return null;
			}
		}

		protected abstract RectTransform Create(Fragment fragment, TAttrs attributes, IDisplayState state);
	}

	/// <summary>
	/// Attributes for text fragments.
	/// </summary>
	public class TextFragmentAttributes : FragmentAttributesBase {
		/// <summary>
		/// The text to render as a ui text.
		/// </summary>
		public string main;
	}

	/// <summary>
	/// Renders text on the canvas as ui text.
	/// </summary>
	public class TextFragment : FragmentBase<TextFragmentAttributes> {

		public override string Identifier {
			get { return "text"; }
		}

		protected override RectTransform Create(Fragment fragment, TextFragmentAttributes attributes, IDisplayState state) {
			var text = TitlesExtensions.CreateUIElement<UnityEngine.UI.Text>("Text");
			text.text = attributes.main;
			text.alignment = TextAnchor.UpperCenter;

			state.TextConfig.Apply(text);

			// Infinite offsets together with overflow wrapping stop the text from being clipped;
			// the LayoutElement below sets the size used by the layout.
			text.rectTransform.offsetMin = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
			text.rectTransform.offsetMax = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
			text.verticalOverflow = UnityEngine.VerticalWrapMode.Overflow;
			text.horizontalOverflow = UnityEngine.HorizontalWrapMode.Overflow;

			var layout = text.gameObject.AddComponent<UnityEngine.UI.LayoutElement>();
			// LastLineHeight records this text's height for any later negative space fragment.
			state.LastLineHeight = layout.minHeight = UnityEngine.UI.LayoutUtility.GetPreferredHeight(text.rectTransform);
			layout.flexibleWidth = 1f;

			return text.rectTransform;
		}
	}

	/// <summary>
	/// Attributes for image fragments.
	/// </summary>
	public class ImageFragmentAttributes : FragmentAttributesBase {
		/// <summary>
		/// Name of the image asset.
		/// </summary>
		public string main;

		public override bool Load(IDisplayState state) {
			if (string.IsNullOrEmpty(main)) {
				Debug.LogError("Image: No image specified");
				return false;
			}

			if (!state.Assets.ContainsKey(main)) {
				Debug.LogError("Image: Image '"+main+"' not found.");
				return false;
			}

			Image = state.Assets[main] as Sprite;
			if (Image == null) {
				Debug.LogError("Image: Asset '" + main + "' not a sprite.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// The actual loaded image.
		/// </summary>
		public Sprite Image { get; set; }

		public float width = 0f;
		public float height = 0f;
	}

	/// <summary>
	/// Renders an image to the canvas
	/// </summary>
	public class ImageFragment : FragmentBase<ImageFragmentAttributes> {

		public override string Identifier {
			get { return "image"; }
		}

		protected override RectTransform Create(Fragment fragment, ImageFragmentAttributes attributes, IDisplayState state) {
			var image = TitlesExtensions.CreateUIElement<UnityEngine.UI.Image>("Image");
			image.sprite = attributes.Image;
			image.preserveAspect = true;

			var layout = image.gameObject.AddComponent<UnityEngine.UI.LayoutElement>();
			if (attributes.width != 0) {
				layout.minWidth = attributes.width;
			}
			if (attributes.height != 0) {
				layout.minHeight = attributes.height;
			}
			// With no size given, the sprite's preferred height is used so the image still takes
			// up space in the layout.
			if (attributes.width == 0 && attributes.height == 0) {
				layout.minHeight = image.preferredHeight;
			}

			return image.rectTransform;
		}
	}

	/// <summary>
	/// Attributes for space fragments.
	/// </summary>
	public class SpaceFragmentAttributes : FragmentAttributesBase {

		public enum SpaceDirection {
			/// <summary>
			/// Both is the OR of the two bit flags, so the checks below add width, height or both.
			/// </summary>
			Both = Vertical|Horizontal,
			Vertical = 1 << 0,
			Horizontal = 1 << 1
		}

		public float main = 0f;

		/// <summary>
		/// In what direction to create space
		/// </summary>
		public SpaceDirection direction = SpaceDirection.Both;
	}

	/// <summary>
	/// Render space.
	/// </summary>
	public class SpaceFragment : FragmentBase<SpaceFragmentAttributes> {
		public override string Identifier {
			get { return "space"; }
		}

		protected override RectTransform Create(Fragment fragment, SpaceFragmentAttributes attributes, IDisplayState state) {
			// A zero size makes no element at all.
			if (attributes.main == 0) {
				return null;
			}

			var space = attributes.main;
			// A negative size means one line: the last text height, or the font size when no text
			// has been measured yet.
			if (space < 0) {
				if (state.LastLineHeight > 0) {
					space = state.LastLineHeight;
				} else {
					space = state.TextConfig.fontSize;
				}
			}

			var space2 = TitlesExtensions.CreateUIElement<UnityEngine.UI.LayoutElement>("Space");
			if ((attributes.direction & SpaceFragmentAttributes.SpaceDirection.Horizontal) > 0) {
				space2.minWidth = space;
			}
			if ((attributes.direction & SpaceFragmentAttributes.SpaceDirection.Vertical) > 0) {
				space2.minHeight = space;
			}
			
			return space2.GetComponent<RectTransform>();
		}
	}
}
