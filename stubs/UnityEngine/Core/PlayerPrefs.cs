// Stand-in for Unity's UnityEngine.PlayerPrefs (the engine is not here): kept in a file, PlayerPrefs.txt, in
// Application.persistentDataPath, written by Save() and on exit, read back on the next start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (_values != null) return _values;
				_values = new Dictionary<string, object>();
				if (!File.Exists(FilePath)) return _values;
				foreach (string line in File.ReadAllLines(FilePath))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
					switch (p[0])
					{
						case "int": _values[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
						case "float": _values[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
						default: _values[key] = v; break;
					}
				}
				return _values;
			}
		}

		internal static void Reload() { _values = null; }

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			if (_values == null || string.IsNullOrEmpty(Application.persistentDataPath)) return;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, _values.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv =>
				(kv.Value is int ? "int" : kv.Value is float ? "float" : "string") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" +
				Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}
	}
}
