// Stand-in for UnityEngine.Time (the Unity engine is not available here): a fixed-step clock advanced by EngineHost.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static int captureFramerate { get; set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}

		internal static void Reset()
		{
			deltaTime = 0f;
			time = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
