// Stand-in for the Unity engine: a clock of fixed 1/60 second frames.
namespace UnityEngine
{
	public static class Time
	{
		public const float FrameSeconds = 1f / 60f;

		public static float deltaTime { get { return FrameSeconds; } }
		public static int frameCount { get; private set; }
		public static float time { get { return frameCount * FrameSeconds; } }

		internal static void Advance()
		{
			frameCount++;
		}

		internal static void Reset()
		{
			frameCount = 0;
		}
	}
}
