// Stand-in for the Unity engine: PlayerPrefs, a key/value file in Application.persistentDataPath written by Save. Written from the calls in src/.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Every key holds text in one dictionary read from the file on first use, so GetInt and
	/// GetFloat parse whatever text a key holds, whereas Unity keeps each key's type and returns
	/// the default on a mismatch.
	/// </summary>
	public static class PlayerPrefs
	{
		const string c_FileName = "PlayerPrefs.txt";

		static Dictionary<string, string> s_Values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, string>();
					string path = Path.Combine(Application.persistentDataPath, c_FileName);
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
						{
							int sep = line.IndexOf('=');
							if (sep > 0)
							{
								s_Values[line.Substring(0, sep)] = line.Substring(sep + 1);
							}
						}
					}
				}
				return s_Values;
			}
		}

		internal static void Forget()
		{
			s_Values = null;
		}

		public static string GetString(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : "";
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public static float GetFloat(string key)
		{
			float value;
			return float.TryParse(GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in Values)
			{
				text.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(Path.Combine(Application.persistentDataPath, c_FileName), text.ToString(), new UTF8Encoding(false));
		}
	}
}
