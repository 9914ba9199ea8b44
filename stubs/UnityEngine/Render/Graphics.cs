// Stand-in for the Unity engine: Graphics, GL and Gizmos (their draws do nothing), QualitySettings
// (the game's three tiers; the chosen one kept in PlayerPrefs, as the engine keeps it),
// SystemInfo's graphics capabilities, and the scene's other rendering components (Light,
// Projector, LensFlare, Skybox, OcclusionArea, Terrain, Tree) with their settings.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void Blit (Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	public static class GL
	{
		public const int LINES = 1;

		public static void PushMatrix () { }

		public static void PopMatrix () { }

		public static void LoadPixelMatrix () { }

		public static void Begin (int mode) { }

		public static void End () { }

		public static void Color (Color c) { }

		public static void Vertex3 (float x, float y, float z) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine (Vector3 from, Vector3 to) { }

		public static void DrawSphere (Vector3 center, float radius) { }
	}

	public static class QualitySettings
	{
		// the game's project settings: its three tiers, the highest at first
		public static string[] names { get { return new[] { "Simple", "Beautiful", "Fantastic" }; } }

		public static int GetQualityLevel () { return PlayerPrefs.GetInt ("UnityGraphicsQuality", 2); }

		public static void SetQualityLevel (int index, bool applyExpensiveChanges) { PlayerPrefs.SetInt ("UnityGraphicsQuality", index); }
	}

	public static class SystemInfo
	{
		public static bool supportsImageEffects { get { return true; } }

		public static bool supportsRenderTextures { get { return true; } }

		public static bool SupportsRenderTextureFormat (RenderTextureFormat format) { return true; }
	}

	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;

		public float intensity { get; set; } = 1f;

		public float range { get; set; } = 10f;
	}

	public sealed class Projector : Behaviour
	{
	}

	public sealed class LensFlare : Behaviour
	{
	}

	public sealed class Skybox : Behaviour
	{
	}

	public sealed class OcclusionArea : Component
	{
	}

	public sealed class Terrain : Behaviour
	{
	}

	public sealed class Tree : Component
	{
	}
}
