// Stand-in for the Unity engine: Time, a fixed step per frame. Written from the calls in src/.
namespace UnityEngine
{
	public static class Time
	{
		internal const float c_Step = 0.02f;

		static float s_Time;

		static int s_FrameCount;

		static System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();

		public static int captureFramerate;

		public static float deltaTime
		{
			get { return c_Step; }
		}

		public static float fixedDeltaTime
		{
			get { return c_Step; }
		}

		public static float time
		{
			get { return s_Time; }
		}

		public static float fixedTime
		{
			get { return s_Time; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_Clock.Elapsed.TotalSeconds; }
		}

		internal static void Advance()
		{
			s_FrameCount++;
			s_Time += c_Step;
		}

		// The frame count goes on over the process, as in Unity: the game keeps frame numbers in static fields
		// (InputManager's consumed Action, Game's physics-trigger block) that a new scene must not meet again.
		internal static void Reset()
		{
			s_Time = 0f;
			captureFramerate = 0;
		}
	}
}
