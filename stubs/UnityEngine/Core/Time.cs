// Stand-in for the Unity engine: Time, advanced by the Host's frame step.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; internal set; }
		public static float fixedTime { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static float maximumDeltaTime = 1f / 3f;
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; private set; }
		public static int captureFramerate;
		static float levelLoadTime;

		internal static void Reset ()
		{
			time = deltaTime = fixedTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0f;
			frameCount = captureFramerate = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}

		internal static void BeginFrame (float realDelta)
		{
			frameCount++;
			if (captureFramerate > 0)
				realDelta = 1f / captureFramerate;
			unscaledDeltaTime = realDelta;
			unscaledTime += realDelta;
			// This follows the frame step, including captureFramerate's; Unity's
			// realtimeSinceStartup stays wall-clock time.
			realtimeSinceStartup += realDelta;
			deltaTime = Mathf.Min (realDelta, maximumDeltaTime) * timeScale;
			time += deltaTime;
		}

		internal static void BeginFixed ()
		{
			fixedTime += fixedDeltaTime;
			deltaTime = fixedDeltaTime;
		}

		internal static void LevelLoaded () { levelLoadTime = time; }
	}
}
