// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed key/value pairs kept in a file under Application.persistentDataPath, written on each change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Values are cached per file path, and each line holds a type letter plus a URI-escaped key
	/// and value, so spaces survive the split.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _values;
		static string _file;

		// Loaded when first used, and again when the data folder changes (tests switch GAME_DATA_DIR).
		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
				if (_values != null && file == _file) return _values;
				_file = file;
				_values = new Dictionary<string, object>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						string[] p = line.Split(' ');
						if (p.Length != 3) continue;
						string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
						if (p[0] == "i") _values[key] = int.Parse(v, CultureInfo.InvariantCulture);
						else if (p[0] == "f") _values[key] = float.Parse(v, CultureInfo.InvariantCulture);
						else _values[key] = v;
					}
				return _values;
			}
		}

		/// <summary>
		/// Each change is written to the file at once, while Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(t).Append(' ').Append(Uri.EscapeDataString(kv.Key)).Append(' ').Append(Uri.EscapeDataString(v)).Append('\n');
			}
			File.WriteAllText(_file, sb.ToString());
		}
	}
}
