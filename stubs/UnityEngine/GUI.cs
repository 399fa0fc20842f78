// Stand-in for the Unity engine: immediate-mode GUI. Nothing is drawn: each control records its text for the host's
// `screen` command, and Button, Toggle, SelectionGrid and TextField answer the host's clicks and typing. Written from the calls in src/.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public class RectOffset
	{
		public int left;

		public int right;

		public int top;

		public int bottom;
	}

	public class GUIStyleState
	{
		public Color textColor = Color.white;
	}

	public class GUIContent
	{
		public string text;

		public GUIContent(string text)
		{
			this.text = text;
		}
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();

		public RectOffset padding = new RectOffset();

		public TextAnchor alignment;

		public bool wordWrap;

		public int fontSize;

		// No font is rendered: a character is 0.6 of the font size wide and a line 1.2 of it high.
		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : 13f;
			int length = content.text == null ? 0 : content.text.Length;
			return new Vector2(length * size * 0.6f + padding.left + padding.right, size * 1.2f + padding.top + padding.bottom);
		}
	}

	public class GUISkin
	{
		public GUIStyle button = new GUIStyle();

		public GUIStyle label = new GUIStyle();

		public GUIStyle horizontalSlider = new GUIStyle();
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin s_Skin = new GUISkin();

		static List<string> s_Drawn = new List<string>();

		internal static List<string> s_LastFrame = new List<string>();

		internal static List<string> s_PendingClicks = new List<string>();

		internal static List<KeyValuePair<string, string>> s_PendingFields = new List<KeyValuePair<string, string>>();

		static List<string> s_Clicks = new List<string>();

		static Dictionary<string, int> s_Clickable = new Dictionary<string, int>();

		static List<KeyValuePair<string, string>> s_Fields = new List<KeyValuePair<string, string>>();

		public static GUISkin skin
		{
			get { return s_Skin; }
			set { s_Skin = value ?? new GUISkin(); }
		}

		internal static void BeginFrame()
		{
			Event.BeginFrame();
			s_Drawn = new List<string>();
			s_Clicks = new List<string>(s_PendingClicks);
			s_Clickable.Clear();
			s_PendingClicks.Clear();
			s_Fields = new List<KeyValuePair<string, string>>(s_PendingFields);
			s_PendingFields.Clear();
		}

		internal static void EndFrame()
		{
			foreach (string text in s_Clicks)
			{
				Host.WriteLog("Host", "nothing on screen shows \"" + text + "\" to click");
			}
			foreach (KeyValuePair<string, string> field in s_Fields)
			{
				Host.WriteLog("Host", "no text field shows \"" + field.Key + "\"");
			}
			s_LastFrame = s_Drawn;
		}

		static void Record(string kind, string text)
		{
			s_Drawn.Add(kind + ": " + text);
		}

		// A click "TEXT" is taken by the first control showing TEXT in the frame, "TEXT #N" by the Nth one.
		static bool TakeClick(string text)
		{
			text = text ?? "";
			int count;
			s_Clickable.TryGetValue(text, out count);
			s_Clickable[text] = ++count;
			return s_Clicks.Remove(text) || s_Clicks.Remove(text + " #" + count);
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Record("window", text);
			func(id);
			return clientRect;
		}

		/// <summary>
		/// Does nothing here; in Unity it lets the user drag the window by the given area.
		/// </summary>
		public static void DragWindow(Rect position)
		{
		}

		public static bool Button(Rect position, string text)
		{
			Record("button", text);
			return TakeClick(text);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return Button(position, text);
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			Record("toggle", (value ? "[x] " : "[ ] ") + text);
			return TakeClick(text) ? !value : value;
		}

		/// <summary>
		/// The slider never moves here: the given value always comes back, where Unity returns the
		/// value the user dragged to.
		/// </summary>
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Record("slider", value.ToString(CultureInfo.InvariantCulture) + " (" + leftValue.ToString(CultureInfo.InvariantCulture) + "-" + rightValue.ToString(CultureInfo.InvariantCulture) + ")");
			return value;
		}

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			int result = selected;
			for (int i = 0; i < texts.Length; i++)
			{
				Record("grid", (i == selected ? "[x] " : "[ ] ") + texts[i]);
				if (result == selected && TakeClick(texts[i]))
				{
					result = i;
				}
			}
			return result;
		}

		public static string TextField(Rect position, string text)
		{
			Record("field", text);
			for (int i = 0; i < s_Fields.Count; i++)
			{
				if (s_Fields[i].Key == (text ?? ""))
				{
					string typed = s_Fields[i].Value;
					s_Fields.RemoveAt(i);
					return typed;
				}
			}
			return text;
		}

		public static void Label(Rect position, string text)
		{
			Record("label", text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record("label", text);
		}

		/// <summary>
		/// Nothing is drawn here, where Unity draws the texture into the given rectangle.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image)
		{
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
		{
		}
	}
}
