/*
 * Stores resolution and fullscreen mode in PlayerPrefs and applies them. The fullscreen flag uses
 * Unity's own key. Windowed and fullscreen sizes use separate keys, and the width and height
 * properties choose a pair from the current fullscreen pref. Start seeds the prefs and applies
 * them. Update copies window resizes and fullscreen toggles back into the prefs.
 */
using UnityEngine;

public class FullscreenManager : MonoBehaviour {
	public const string FULLSCREEN_WIDTH_KEY = "FullscreenWidth";
	public const string FULLSCREEN_HEIGHT_KEY = "FullscreenHeight";
	public const string WINDOW_WIDTH_KEY = "WindowWidth";
	public const string WINDOW_HEIGHT_KEY = "WindowHeight";
	public const string NATIVE_RESOLUTION_KEY = "NativeResolution";

	public const string UNITY_WIDTH_KEY = "Screenmanager Resolution Width";
	public const string UNITY_HEIGHT_KEY = "Screenmanager Resolution Height";
	public const string UNITY_FULLSCREEN_KEY = "Screenmanager Is Fullscreen mode";

	public bool fullscreen = true;
	public bool hideMouseInFullscreen = true;

	public static int originalResolutionWidth = 800;
	public static int originalResolutionHeight = 600;

	public static int defaultWindowWidth = 800;
	public static int defaultWindowHeight = 450;

	private static bool wasFullscreen;
	
	public static bool FullscreenPref {
		get {
			// A missing key reads as 0, so fullscreen counts as off until Start seeds it.
			return PlayerPrefs.GetInt(UNITY_FULLSCREEN_KEY) > 0;
		}
		set {
			PlayerPrefs.SetInt(UNITY_FULLSCREEN_KEY, value ? 1 : 0);
		}
	}

	public static bool NativeResolution {
		get {
			return PlayerPrefs.GetInt(NATIVE_RESOLUTION_KEY, 1) > 0;
		}
		set {
			PlayerPrefs.SetInt(NATIVE_RESOLUTION_KEY, value ? 1 : 0);
		}
	}

	public static int WidthPref {
		get {
			if (!FullscreenPref) {
				return PlayerPrefs.GetInt(WINDOW_WIDTH_KEY, defaultWindowWidth);
			} else {
				// With native resolution on, the fullscreen size is the desktop resolution
				// captured in Start, not any stored value.
				if (NativeResolution) return originalResolutionWidth;
				return PlayerPrefs.GetInt(FULLSCREEN_WIDTH_KEY, originalResolutionWidth);
			}
		}
		set {
			if (FullscreenPref && NativeResolution) return; // Ignore (for now)
			// Zero deletes the key, so the next read falls back to the default size.
			if (value == 0) {
				if (!FullscreenPref) {
					PlayerPrefs.DeleteKey(WINDOW_WIDTH_KEY);
				} else {
					PlayerPrefs.DeleteKey(FULLSCREEN_WIDTH_KEY);
				}
			} else {
				if (!FullscreenPref) {
					PlayerPrefs.SetInt(WINDOW_WIDTH_KEY, value);
				} else {
					PlayerPrefs.SetInt(FULLSCREEN_WIDTH_KEY, value);
				}
			}
		}
	}

	public static int HeightPref {
		get {
			if (!FullscreenPref) {
				return PlayerPrefs.GetInt(WINDOW_HEIGHT_KEY, defaultWindowHeight);
			} else {
				if (NativeResolution) return originalResolutionHeight;
				return PlayerPrefs.GetInt(FULLSCREEN_HEIGHT_KEY, originalResolutionHeight);
			}
		}
		set {
			if (FullscreenPref && NativeResolution) return; // Ignore (for now)
			if (value == 0) {
				if (!FullscreenPref) {
					PlayerPrefs.DeleteKey(WINDOW_HEIGHT_KEY);
				} else {
					PlayerPrefs.DeleteKey(FULLSCREEN_HEIGHT_KEY);
				}
			} else {
				if (!FullscreenPref) {
					PlayerPrefs.SetInt(WINDOW_HEIGHT_KEY, value);
				} else {
					PlayerPrefs.SetInt(FULLSCREEN_HEIGHT_KEY, value);
				}
			}
		}
	}

	public static void ApplyPrefs() {
		// SetResolution runs only when the size or mode differs. The requested mode is recorded in
		// wasFullscreen, which Update compares against Screen.fullScreen.
		if (Screen.width != WidthPref || Screen.height != HeightPref || Screen.fullScreen != FullscreenPref) {
			Screen.SetResolution(WidthPref, HeightPref, FullscreenPref);
			wasFullscreen = FullscreenPref;
		}
	}

	protected void Start() {
		// Use default as Unity pref
		if (!PlayerPrefs.HasKey(UNITY_FULLSCREEN_KEY)) {
			FullscreenPref = fullscreen;
		}
		
		// These are captured before ApplyPrefs so the native-resolution branch of WidthPref and
		// HeightPref returns the desktop size.
		originalResolutionWidth = Screen.currentResolution.width;
		originalResolutionHeight = Screen.currentResolution.height;
		ApplyPrefs();
		
		wasFullscreen = Screen.fullScreen;
	}
	protected void Update() {
		// Cursor unhiding
		if (Screen.fullScreen && Screen.showCursor && hideMouseInFullscreen) {
			Screen.showCursor = false;
		} else if (!Screen.fullScreen && !Screen.showCursor) {
			Screen.showCursor = true;
		}

		// Save resolution in prefs
		if (!Screen.fullScreen && !FullscreenPref) {
			if (Screen.width != WidthPref) {
				WidthPref = Screen.width;
			}
			if (Screen.height != HeightPref) {
				HeightPref = Screen.height;
			}
		}

		// A fullscreen change that did not come through ApplyPrefs, such as a user toggle, is
		// stored. The size pref for the new mode is then applied.
		if (wasFullscreen != Screen.fullScreen) {
			FullscreenPref = Screen.fullScreen;
			wasFullscreen = Screen.fullScreen;
			ApplyPrefs();
		}
	}

	protected void OnApplicationQuit() {
		// When quitting in fullscreen, Unity's stored width and height keys are removed.
		if (PlayerPrefs.GetInt(UNITY_FULLSCREEN_KEY) > 0) {
			PlayerPrefs.DeleteKey(UNITY_WIDTH_KEY);
			PlayerPrefs.DeleteKey(UNITY_HEIGHT_KEY);
		}
	}
}
