using System;
using UnityEngine;

/// <summary>
/// Renders an object's silhouette seen from the front (along z) into a texture: pixels covered by
/// its renderers are black, the rest white.
/// </summary>
public static class UnityRenderObject {

	/// <summary>
	/// Render the renderers of target and its children that pass the filter, at resolution pixels
	/// per world unit. bottomLeft is the world xy of the texture's first pixel.
	/// </summary>
	public static Texture2D RenderObject (Transform target, int resolution, out Vector2 bottomLeft, Func<Renderer, bool> filter) {
		var renderers = Array.FindAll (target.GetComponentsInChildren<Renderer> (), r => r.enabled && filter (r));
		var bounds = new Bounds (target.position, Vector3.zero);
		for (int i = 0; i < renderers.Length; i++) {
			if (i == 0) bounds = renderers [i].bounds;
			else bounds.Encapsulate (renderers [i].bounds);
		}
		bottomLeft = new Vector2 (bounds.min.x, bounds.min.y);

		var width = Mathf.Max (1, Mathf.CeilToInt (bounds.size.x * resolution));
		var height = Mathf.Max (1, Mathf.CeilToInt (bounds.size.y * resolution));
		var pixels = new Color[width * height];
		for (int i = 0; i < pixels.Length; i++) {
			pixels [i] = Color.white;
		}
		foreach (var renderer in renderers) {
			var min = renderer.bounds.min;
			var max = renderer.bounds.max;
			var x0 = Mathf.FloorToInt ((min.x - bottomLeft.x) * resolution);
			var x1 = Mathf.Min (width, Mathf.CeilToInt ((max.x - bottomLeft.x) * resolution));
			var y0 = Mathf.FloorToInt ((min.y - bottomLeft.y) * resolution);
			var y1 = Mathf.Min (height, Mathf.CeilToInt ((max.y - bottomLeft.y) * resolution));
			for (int y = Mathf.Max (0, y0); y < y1; y++) {
				for (int x = Mathf.Max (0, x0); x < x1; x++) {
					pixels [y * width + x] = Color.black;
				}
			}
		}

		var texture = new Texture2D (width, height, TextureFormat.RGB24, false);
		texture.SetPixels (pixels);
		texture.Apply ();
		return texture;
	}
}
