// Stand-in for the Unity engine: Screen, a fixed 1024x768 screen. Written from the calls in src/.
namespace UnityEngine
{
	public static class Screen
	{
		public static bool lockCursor;

		public static int width
		{
			get { return 1024; }
		}

		public static int height
		{
			get { return 768; }
		}
	}
}
