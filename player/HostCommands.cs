using System;
using System.Collections;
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
		// Blank lines and lines starting with '#' do nothing and never end the run.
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
			// With no count, one frame runs. The loop stops early once a frame requests quit.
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
			// The axis name may contain spaces and the value is the last word, so "axis Mouse X
			// 0.5" sets "Mouse X" to 0.5.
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
			// The text after the first space is taken untrimmed, and a literal backslash followed
			// by n becomes a newline.
			Host.Click((space < 0 ? rest : line.Substring(space + 1)).Replace("\\n", "\n"));
			break;
		case "field":
			int equals = rest.IndexOf('=');
			// Only the first '=' splits, so the typed text may itself contain '='.
			Host.Type(rest.Substring(0, equals), rest.Substring(equals + 1));
			break;
		case "screen":
			output.AddRange(Host.ScreenLines());
			break;
		case "set":
			// A target with spaces is quoted. In `set "A B/Light.intensity" 2` the value follows
			// the closing quote and one space; unquoted, it follows the first space.
			int valueAt = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
			string setPath;
			Component setTarget = Resolve(rest.Substring(0, valueAt).Trim('"'), out setPath);
			SetPath(setTarget, setPath.Split('.'), 0, rest.Substring(valueAt + 1));
			break;
		case "get":
			output.Add(rest + " = " + Show(Get(rest)));
			break;
		case "add":
			int split = rest.LastIndexOf(' ');
			// The object path may contain spaces; the component name is the last word.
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
		// A command whose frames requested quit ends the run just as "quit" does.
		return !Host.QuitRequested;
	}

	// OBJECT/PATH/Component.member: the component and the path of its member, as the Inspector shows them.
	static Component Resolve(string target, out string memberPath)
	{
		// The member dot is searched only after the last '/', so "Root/Cam.v2/Camera.fieldOfView"
		// gives component "Root/Cam.v2/Camera" and member "fieldOfView".
		int slash = target.LastIndexOf('/');
		int dot = target.IndexOf('.', slash + 1);
		memberPath = target.Substring(dot + 1);
		return FindComponent(target.Substring(0, dot));
	}

	// OBJECT/PATH/Component or OBJECT/PATH/Component.member.member[i]...: the component or the member's value.
	// Type.member (no '/'): a static field or property, such as the scene's RenderSettings.
	static object Get(string target)
	{
		if (target.IndexOf('/') < 0)
		{
			int lastDot = target.LastIndexOf('.');
			Type type = FindType(target.Substring(0, lastDot));
			string name = target.Substring(lastDot + 1);
			MemberInfo member = (MemberInfo)type.GetField(name, BindingFlags.Public | BindingFlags.Static) ?? type.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
			if (member == null)
			{
				throw new ArgumentException(type.Name + " has no public static " + name);
			}
			return GetValue(null, member);
		}
		if (target.IndexOf('.', target.LastIndexOf('/') + 1) < 0)
		{
			return FindComponent(target);
		}
		string path;
		object value = Resolve(target, out path);
		foreach (string segment in path.Split('.'))
		{
			int index;
			MemberInfo member = Member(value, segment, out index);
			value = Item(GetValue(value, member), index);
		}
		return value;
	}

	// OBJECT/PATH/Component: a component of a scene object by its class name.
	static Component FindComponent(string path)
	{
		int slash = path.LastIndexOf('/');
		GameObject gameObject = FindObject(path.Substring(0, slash));
		string componentName = path.Substring(slash + 1);
		// Matched by class name without namespace; with two components of one class, the first
		// that GetComponents returns wins.
		foreach (Component component in gameObject.GetComponents<Component>())
		{
			if (component.GetType().Name == componentName)
			{
				return component;
			}
		}
		throw new ArgumentException(gameObject.name + " has no " + componentName);
	}

	// A public field or property ("name", or "name[i]" for an array or list item, index out).
	static MemberInfo Member(object target, string segment, out int index)
	{
		index = -1;
		int bracket = segment.IndexOf('[');
		if (bracket >= 0)
		{
			// The index is the text between '[' and the last character, so "items[2]" gives 2.
			index = int.Parse(segment.Substring(bracket + 1, segment.Length - bracket - 2), CultureInfo.InvariantCulture);
			segment = segment.Substring(0, bracket);
		}
		MemberInfo member = (MemberInfo)target.GetType().GetField(segment) ?? target.GetType().GetProperty(segment);
		if (member == null)
		{
			throw new ArgumentException(target.GetType().Name + " has no public " + segment);
		}
		return member;
	}

	static object GetValue(object target, MemberInfo member)
	{
		return member is FieldInfo ? ((FieldInfo)member).GetValue(target) : ((PropertyInfo)member).GetValue(target, null);
	}

	static object Item(object container, int index)
	{
		return index < 0 ? container : ((IList)container)[index];
	}

	// Sets the member at path[at..] of target (a boxed struct is changed in place). As in the Inspector, a null
	// object on the way is created and an array or list grows to reach the index.
	static void SetPath(object target, string[] path, int at, string text)
	{
		int index;
		MemberInfo member = Member(target, path[at], out index);
		Type type = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
		// For a struct this is a boxed copy. The nested SetPath changes the box and the SetValue
		// below writes it back, so "Player/Transform.position.x" assigns a whole Vector3 with the
		// new x.
		object value = GetValue(target, member);
		if (index >= 0)
		{
			Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			IList list = (IList)value ?? (IList)(type.IsArray ? Array.CreateInstance(itemType, 0) : Activator.CreateInstance(type));
			// An array cannot grow by Add, so it is copied into one of length index + 1; the loop
			// below then only ever grows lists.
			if (type.IsArray && list.Count <= index)
			{
				Array grown = Array.CreateInstance(itemType, index + 1);
				Array.Copy((Array)list, grown, list.Count);
				list = grown;
			}
			while (list.Count <= index)
			{
				list.Add(itemType.IsValueType ? Activator.CreateInstance(itemType) : null);
			}
			list[index] = Value(list[index], itemType, path, at, text);
			value = list;
		}
		else
		{
			value = Value(value, type, path, at, text);
		}
		if (member is FieldInfo)
		{
			((FieldInfo)member).SetValue(target, value);
		}
		else
		{
			((PropertyInfo)member).SetValue(target, value, null);
		}
	}

	static object Value(object current, Type type, string[] path, int at, string text)
	{
		if (at == path.Length - 1)
		{
			return Convert(text, type);
		}
		object inner = current ?? Activator.CreateInstance(type);
		SetPath(inner, path, at + 1, text);
		return inner;
	}

	// A public static method, or a public method of Game.getInstance(), of a new object of that type, or of a scene
	// component or its member (OBJECT/PATH/Component.member.Method).
	static object Call(string rest)
	{
		List<string> words = Split(rest);
		int dot = words[0].LastIndexOf('.');
		object instance = words[0].IndexOf('/') < 0 ? null : Get(words[0].Substring(0, dot));
		Type type = instance != null ? instance.GetType() : FindType(words[0].Substring(0, dot));
		string name = words[0].Substring(dot + 1);
		int argCount = words.Count - 1;
		foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
		{
			ParameterInfo[] parameters = method.GetParameters();
			// Only name and argument count are matched. The first fitting method in GetMethods
			// order is used, and a failed conversion throws instead of trying another.
			if (method.Name != name || parameters.Length != argCount || method.IsGenericMethodDefinition)
			{
				continue;
			}
			object[] args = new object[argCount];
			for (int i = 0; i < argCount; i++)
			{
				args[i] = Convert(words[i + 1], parameters[i].ParameterType);
			}
			// With no scene target, an instance method runs on Game.getInstance() when the type
			// fits, else on a new object made by the parameterless constructor.
			object target = method.IsStatic ? null : instance ?? (type.IsInstanceOfType(Game.getInstance()) ? Game.getInstance() : Activator.CreateInstance(type));
			return method.Invoke(target, args);
		}
		throw new ArgumentException("no public method " + words[0] + " taking " + argCount + " arguments");
	}

	// A value as the Inspector shows it: arrays and lists with their items.
	static string Show(object value)
	{
		IEnumerable items = value as IEnumerable;
		// A string is an IEnumerable of chars, so it is printed whole; null prints as empty.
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
			// Quotes keep spaces and are dropped, so `Foo.Bar "a b" 3` gives three words.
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

	// Text to a value; "null", a scene object's path, OBJECT/PATH/Component, or what a constructor makes of the text.
	static object Convert(string text, Type type)
	{
		// For a value type, "null" goes on to ordinary parsing.
		if (text == "null" && !type.IsValueType)
		{
			return null;
		}
		if (type == typeof(GameObject))
		{
			return FindObject(text);
		}
		if (typeof(Component).IsAssignableFrom(type))
		{
			return FindComponent(text);
		}
		if (type == typeof(string))
		{
			return text;
		}
		if (type.IsEnum)
		{
			return Enum.Parse(type, text);
		}
		ConstructorInfo fromText = type.GetConstructor(new Type[] { typeof(string) });
		if (fromText != null)
		{
			return fromText.Invoke(new object[] { text });
		}
		// Invariant culture, so "0.5" parses the same under any system locale.
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static Type FindType(string name)
	{
		// Game types are tried first by full name, so they shadow a UnityEngine type of the same
		// name.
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
			// Only root objects start a match; roots that share a name are tried in turn until one
			// holds the whole path.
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
