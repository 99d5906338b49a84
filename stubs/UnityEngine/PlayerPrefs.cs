// Stand-in for Unity's engine (UnityEngine): PlayerPrefs kept in a JSON file (env WIZARDS_PREFS, default ~/.wizards/playerprefs.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		static string FilePath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("WIZARDS_PREFS");
				return string.IsNullOrEmpty(p)
					? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".wizards", "playerprefs.json") : p;
			}
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) Reload();
				return values;
			}
		}

		public static void Reload()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
					values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString();
		}

		public static void Save()
		{
			string dir = Path.GetDirectoryName(FilePath);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
	}
}
