// Stand-in for Unity's engine: Time, driven by EngineLoop in fixed steps of 1 / Application.targetFrameRate; realtimeSinceStartup
// also goes on by the wall-clock time that the app spends in the background.
namespace UnityEngine
{
	public static class Time
	{
		static float unscaled;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get { return unscaled; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float deltaTime { get { return Step * timeScale; } }

		static float Step
		{
			get { int f = Application.targetFrameRate; return 1f / (f > 0 ? f : 30); }
		}

		internal static void Reset() { frameCount = 0; unscaled = 0f; time = 0f; timeScale = 1f; }

		internal static void AddRealtime(float seconds) { unscaled += seconds; }

		internal static void Advance()
		{
			frameCount++;
			unscaled += Step;
			time += deltaTime;
		}
	}
}
