using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

// The host's devices, one command a line: frames, keyboard, mouse, screen, the Inspector and editor-script calls.
public static class HostCommands
{
	// Runs one command line; what it prints goes to output. Returns false on "quit".
	public static bool Run(string line, List<string> output)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
		{
			return true;
		}
		int space = line.IndexOf(' ');
		string verb = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
		switch (verb)
		{
		case "quit":
			return false;
		case "frames":
			int count = rest.Length == 0 ? 1 : int.Parse(rest, CultureInfo.InvariantCulture);
			for (int i = 0; i < count && !Host.QuitRequested; i++)
			{
				Host.Frame();
			}
			break;
		case "key":
			Host.Press(rest);
			break;
		case "hold":
			Host.Hold(rest);
			break;
		case "release":
			Host.Release(rest);
			break;
		case "axis":
			int lastSpace = rest.LastIndexOf(' ');
			Host.SetAxis(rest.Substring(0, lastSpace), float.Parse(rest.Substring(lastSpace + 1), CultureInfo.InvariantCulture));
			break;
		case "mouse":
			string[] xy = rest.Split(' ');
			Host.SetMousePosition(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
			break;
		case "button":
			Host.Press("Mouse" + rest);
			break;
		case "click":
			Host.Click(rest.Replace("\\n", "\n"));
			break;
		case "field":
			int equals = rest.IndexOf('=');
			Host.Type(rest.Substring(0, equals), rest.Substring(equals + 1));
			break;
		case "screen":
			output.AddRange(Host.ScreenLines());
			break;
		case "set":
			int valueAt = rest.IndexOf(' ');
			MemberInfo setMember;
			Component setTarget = Resolve(rest.Substring(0, valueAt), out setMember);
			FieldInfo field = (FieldInfo)setMember;
			field.SetValue(setTarget, Convert(rest.Substring(valueAt + 1), field.FieldType));
			break;
		case "get":
			MemberInfo getMember;
			Component getTarget = Resolve(rest, out getMember);
			object value = getMember is FieldInfo ? ((FieldInfo)getMember).GetValue(getTarget) : ((PropertyInfo)getMember).GetValue(getTarget, null);
			output.Add(rest + " = " + Show(value));
			break;
		case "add":
			int split = rest.LastIndexOf(' ');
			FindObject(rest.Substring(0, split)).AddComponent(rest.Substring(split + 1));
			break;
		case "call":
			object result = Call(rest);
			if (result != null)
			{
				output.Add(result.ToString());
			}
			break;
		default:
			output.Add("unknown command: " + verb);
			break;
		}
		return !Host.QuitRequested;
	}

	// OBJECT/PATH/Component.member: the component and its public field or property, as the Inspector shows them.
	// Type.member (no '/'): a static field or property, such as the scene's RenderSettings; the component is null.
	static Component Resolve(string target, out MemberInfo member)
	{
		int slash = target.LastIndexOf('/');
		if (slash < 0)
		{
			int lastDot = target.LastIndexOf('.');
			Type type = FindType(target.Substring(0, lastDot));
			string name = target.Substring(lastDot + 1);
			member = (MemberInfo)type.GetField(name, BindingFlags.Public | BindingFlags.Static) ?? type.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
			if (member == null)
			{
				throw new ArgumentException(type.Name + " has no public static " + name);
			}
			return null;
		}
		int dot = target.IndexOf('.', slash + 1);
		GameObject gameObject = FindObject(target.Substring(0, slash));
		string componentName = target.Substring(slash + 1, dot - slash - 1);
		string memberName = target.Substring(dot + 1);
		foreach (Component component in gameObject.GetComponents<Component>())
		{
			if (component.GetType().Name == componentName)
			{
				member = (MemberInfo)component.GetType().GetField(memberName) ?? component.GetType().GetProperty(memberName);
				if (member == null)
				{
					throw new ArgumentException(componentName + " has no public " + memberName);
				}
				return component;
			}
		}
		throw new ArgumentException(gameObject.name + " has no " + componentName);
	}

	// A public static method, or a public method of Game.getInstance().
	static object Call(string rest)
	{
		List<string> words = Split(rest);
		int dot = words[0].LastIndexOf('.');
		Type type = FindType(words[0].Substring(0, dot));
		string name = words[0].Substring(dot + 1);
		int argCount = words.Count - 1;
		foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
		{
			ParameterInfo[] parameters = method.GetParameters();
			if (method.Name != name || parameters.Length != argCount || method.IsGenericMethodDefinition)
			{
				continue;
			}
			object[] args = new object[argCount];
			for (int i = 0; i < argCount; i++)
			{
				args[i] = Convert(words[i + 1], parameters[i].ParameterType);
			}
			object target = method.IsStatic ? null : Game.getInstance();
			return method.Invoke(target, args);
		}
		throw new ArgumentException("no public method " + words[0] + " taking " + argCount + " arguments");
	}

	// A value as the Inspector shows it: arrays and lists with their items.
	static string Show(object value)
	{
		System.Collections.IEnumerable items = value as System.Collections.IEnumerable;
		if (items == null || value is string)
		{
			return value == null ? string.Empty : value.ToString();
		}
		List<string> shown = new List<string>();
		foreach (object item in items)
		{
			shown.Add(Show(item));
		}
		return "[" + string.Join(", ", shown) + "]";
	}

	static List<string> Split(string text)
	{
		List<string> words = new List<string>();
		int i = 0;
		while (i < text.Length)
		{
			if (text[i] == ' ')
			{
				i++;
				continue;
			}
			if (text[i] == '"')
			{
				int end = text.IndexOf('"', i + 1);
				words.Add(text.Substring(i + 1, end - i - 1));
				i = end + 1;
				continue;
			}
			int next = text.IndexOf(' ', i);
			if (next < 0)
			{
				next = text.Length;
			}
			words.Add(text.Substring(i, next - i));
			i = next;
		}
		return words;
	}

	static object Convert(string text, Type type)
	{
		if (type == typeof(string))
		{
			return text;
		}
		if (type.IsEnum)
		{
			return Enum.Parse(type, text);
		}
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static Type FindType(string name)
	{
		Type type = typeof(Game).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name);
		if (type == null)
		{
			throw new ArgumentException("no type " + name);
		}
		return type;
	}

	// A scene object by its path of names from the root, active or not.
	public static GameObject FindObject(string path)
	{
		string[] names = path.Split('/');
		foreach (GameObject gameObject in Host.SceneObjects())
		{
			if (gameObject.transform.parent != null || gameObject.name != names[0])
			{
				continue;
			}
			Transform current = gameObject.transform;
			for (int i = 1; i < names.Length && current != null; i++)
			{
				current = current.Find(names[i]);
			}
			if (current != null)
			{
				return current.gameObject;
			}
		}
		throw new ArgumentException("no scene object " + path);
	}
}
