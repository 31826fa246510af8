// Stand-in for Unity's PlayerPrefs: one JSON file, PlayerPrefs.json, in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		// Loaded on first use, and again whenever persistentDataPath names another folder.
		static Dictionary<string, object> Values
		{
			get
			{
				string folder = Application.persistentDataPath;
				if (values != null && folder == loadedFrom) return values;
				values = new Dictionary<string, object>();
				loadedFrom = folder;
				string file = Path.Combine(folder, "PlayerPrefs.json");
				if (File.Exists(file))
					foreach (KeyValuePair<string, object> pair in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)))
						values[pair.Key] = pair.Value is long number ? (int)number : pair.Value;
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		// Every change is written through at once, so Save has nothing left to do but write again.
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			string json = JsonConvert.SerializeObject(Values, Formatting.Indented);
			File.WriteAllText(Path.Combine(loadedFrom, "PlayerPrefs.json"), json);
		}
	}
}
