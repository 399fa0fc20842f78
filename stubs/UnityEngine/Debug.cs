// Stand-in for the Unity engine: Debug, the console log; the drawing calls draw nothing. Written from the calls in src/.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Host.WriteLog("Log", message);
		}

		public static void LogWarning(object message)
		{
			Host.WriteLog("Warning", message);
		}

		public static void LogError(object message)
		{
			Host.WriteLog("Error", message);
		}

		internal static void LogException(Exception e)
		{
			Host.WriteLog("Exception", e);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}
	}
}
