// Stand-in for the Unity engine: the host's side of it. Not a Unity API: player/ (and the tests) use these calls to
// play Unity's part: data folders, frames, the keyboard, mouse and screen, and the log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		// Every log line, as printed: "[Level] text".
		public static readonly List<string> Log = new List<string>();

		public static bool EchoLog = true;

		public static bool QuitRequested
		{
			get { return Application.s_QuitRequested; }
		}

		// Starts an empty scene over the given data folder (Application.dataPath) and prefs folder (persistentDataPath).
		public static void Start(string dataPath, string persistentDataPath)
		{
			Scene.Clear();
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			PlayerPrefs.Forget();
			GUI.s_LastFrame = new List<string>();
			GUI.s_PendingClicks.Clear();
			GUI.s_PendingFields.Clear();
			GUI.skin = null;
			Screen.lockCursor = false;
			Log.Clear();
			Application.s_DataPath = dataPath.TrimEnd('/', '\\');
			Application.s_PersistentDataPath = persistentDataPath.TrimEnd('/', '\\');
			Application.s_QuitRequested = false;
		}

		public static void Frame()
		{
			Scene.Frame();
		}

		// Presses a key (a KeyCode name) or an input button (any other name) for the next frame.
		public static void Press(string name)
		{
			Input.Press(name, true);
		}

		public static void Hold(string name)
		{
			Input.Press(name, false);
		}

		public static void Release(string name)
		{
			Input.Release(name);
		}

		public static void SetAxis(string name, float value)
		{
			Input.SetAxis(name, value);
		}

		// The project's input settings: a button read by name is down while this key is.
		public static void MapButton(string name, KeyCode key)
		{
			Input.MapButton(name, key);
		}

		// The project's input settings: an axis read by name is -1 while the negative key is held, +1 for the positive one.
		public static void MapAxis(string name, KeyCode negative, KeyCode positive)
		{
			Input.MapAxis(name, negative, positive);
		}

		public static void SetMousePosition(float x, float y)
		{
			Input.s_MousePosition = new Vector3(x, y, 0f);
		}

		// The GUI control showing this text is clicked on the next frame ("TEXT #N": the Nth control showing TEXT).
		public static void Click(string text)
		{
			GUI.s_PendingClicks.Add(text);
		}

		// The text field showing oldText returns newText on the next frame.
		public static void Type(string oldText, string newText)
		{
			GUI.s_PendingFields.Add(new KeyValuePair<string, string>(oldText, newText));
		}

		// What the GUI drew in the last frame, one line per control.
		public static IList<string> ScreenLines()
		{
			return GUI.s_LastFrame.AsReadOnly();
		}

		public static GameObject[] SceneObjects()
		{
			return Scene.Objects();
		}

		internal static void WriteLog(string level, object message)
		{
			string line = "[" + level + "] " + (message == null ? "Null" : message.ToString());
			Log.Add(line);
			if (EchoLog)
			{
				Console.WriteLine(line);
			}
		}
	}
}
