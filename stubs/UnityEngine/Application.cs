// Stand-in for the Unity engine: Application, the data folders given by the host, quitting and screenshots. Written from the calls in src/.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string s_DataPath = "";

		internal static string s_PersistentDataPath = "";

		internal static bool s_QuitRequested;

		public static string dataPath
		{
			get { return s_DataPath; }
		}

		public static string persistentDataPath
		{
			get { return s_PersistentDataPath; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static void Quit()
		{
			s_QuitRequested = true;
		}

		// Nothing is rendered, so the screenshot is a blank 1x1 PNG.
		public static void CaptureScreenshot(string filename)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(s_PersistentDataPath, filename);
			File.WriteAllBytes(path, System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGNgYGD4DwABBAEAwS2OUAAAAABJRU5ErkJggg=="));
		}
	}
}
