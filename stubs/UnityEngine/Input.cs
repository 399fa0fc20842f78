// Stand-in for the Unity engine: Input, the keys, buttons, axes and mouse that the host sets. Written from the calls in src/.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static HashSet<KeyCode> s_HeldKeys = new HashSet<KeyCode>();

		static HashSet<KeyCode> s_DownKeys = new HashSet<KeyCode>();

		static HashSet<string> s_HeldButtons = new HashSet<string>();

		static HashSet<string> s_DownButtons = new HashSet<string>();

		static List<string> s_ReleaseAfterFrame = new List<string>();

		static Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		// The project's input settings: the key behind a named button, and the negative and positive keys of an axis.
		static Dictionary<string, KeyCode> s_ButtonKeys = new Dictionary<string, KeyCode>();

		static Dictionary<string, KeyCode[]> s_AxisKeys = new Dictionary<string, KeyCode[]>();

		internal static Vector3 s_MousePosition;

		internal static KeyCode s_FirstDown = KeyCode.None;

		public static Vector3 mousePosition
		{
			get { return s_MousePosition; }
		}

		public static bool GetKey(KeyCode key)
		{
			return s_HeldKeys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_DownKeys.Contains(key);
		}

		public static bool GetButton(string buttonName)
		{
			return s_HeldButtons.Contains(buttonName) || KeyOf(buttonName, s_HeldKeys);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return s_DownButtons.Contains(buttonName) || KeyOf(buttonName, s_DownKeys);
		}

		// An axis set by the host, else from its keys: -1 for the negative key held, +1 for the positive one.
		public static float GetAxis(string axisName)
		{
			float value;
			if (s_Axes.TryGetValue(axisName, out value) && value != 0f)
			{
				return value;
			}
			KeyCode[] keys;
			if (s_AxisKeys.TryGetValue(axisName, out keys))
			{
				return (s_HeldKeys.Contains(keys[1]) ? 1f : 0f) - (s_HeldKeys.Contains(keys[0]) ? 1f : 0f);
			}
			return 0f;
		}

		static bool KeyOf(string buttonName, HashSet<KeyCode> keys)
		{
			KeyCode key;
			return s_ButtonKeys.TryGetValue(buttonName, out key) && keys.Contains(key);
		}

		internal static void MapButton(string name, KeyCode key)
		{
			s_ButtonKeys[name] = key;
		}

		internal static void MapAxis(string name, KeyCode negative, KeyCode positive)
		{
			s_AxisKeys[name] = new KeyCode[] { negative, positive };
		}

		public static float GetAxisRaw(string axisName)
		{
			return GetAxis(axisName);
		}

		public static string[] GetJoystickNames()
		{
			return new string[0];
		}

		// A KeyCode name is a key; any other name is an input button read by name.
		internal static void Press(string name, bool releaseAfterFrame)
		{
			KeyCode key;
			if (System.Enum.TryParse(name, false, out key))
			{
				if (s_HeldKeys.Add(key))
				{
					s_DownKeys.Add(key);
					if (s_FirstDown == KeyCode.None)
					{
						s_FirstDown = key;
					}
				}
			}
			else if (s_HeldButtons.Add(name))
			{
				s_DownButtons.Add(name);
			}
			if (releaseAfterFrame)
			{
				s_ReleaseAfterFrame.Add(name);
			}
		}

		internal static void Release(string name)
		{
			KeyCode key;
			if (System.Enum.TryParse(name, false, out key))
			{
				s_HeldKeys.Remove(key);
			}
			else
			{
				s_HeldButtons.Remove(name);
			}
		}

		internal static void SetAxis(string name, float value)
		{
			s_Axes[name] = value;
		}

		internal static void EndFrame()
		{
			s_DownKeys.Clear();
			s_DownButtons.Clear();
			s_FirstDown = KeyCode.None;
			foreach (string name in s_ReleaseAfterFrame)
			{
				Release(name);
			}
			s_ReleaseAfterFrame.Clear();
		}

		internal static void Reset()
		{
			s_HeldKeys.Clear();
			s_HeldButtons.Clear();
			s_Axes.Clear();
			s_ButtonKeys.Clear();
			s_AxisKeys.Clear();
			s_MousePosition = Vector3.zero;
			EndFrame();
		}
	}

	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		keyDown = 4,
		Repaint = 7,
		Layout = 8,
		Used = 12
	}

	public sealed class Event
	{
		public EventType type = EventType.Repaint;

		public KeyCode keyCode;

		public int button;

		static Event s_Current = new Event();

		public static Event current
		{
			get { return s_Current; }
		}

		// The input event of this frame: the first key or mouse button that went down.
		internal static void BeginFrame()
		{
			s_Current = new Event();
			KeyCode key = Input.s_FirstDown;
			if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
			{
				s_Current.type = EventType.MouseDown;
				s_Current.button = key - KeyCode.Mouse0;
			}
			else if (key != KeyCode.None && key < KeyCode.Mouse0)
			{
				s_Current.type = EventType.keyDown;
				s_Current.keyCode = key;
			}
		}
	}
}
