/*
 * Builds GUIStyle copies of a template with this font and color, and with size times scale, e.g.
 * 14 × 1.5 → 21.
 */
using System;
using UnityEngine;

[Serializable]
public class FontConfig {
	public Font			font;
	public int			size;
	public Color		color;
	
	public GUIStyle Style {
		get {
			return Apply(GUI.skin.label);
		}
	}
	public GUIStyle Apply (GUIStyle template, float scale = 1f) {
		return new GUIStyle(template) {
			font		= font,
			fontSize	= Mathf.RoundToInt((float)this.size * scale),
			normal		= { textColor = color },
		};
	}
}
