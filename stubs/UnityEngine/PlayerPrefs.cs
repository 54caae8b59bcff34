// Stand-in for the engine's PlayerPrefs (UnityEngine): values kept in a JSON file so they survive restarts.
// The folder is the PLAYERPREFS_DIR environment variable, else the user's local application data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Stores values as strings, rewriting the file on each SetString, SetInt or DeleteKey where
	/// Unity writes on quit or Save; GetInt here also reads numbers set by SetString.
	/// </summary>
	public sealed class PlayerPrefs
	{
		static Dictionary<string, string> _values = new Dictionary<string, string>();

		public static string FilePath {
			get {
				string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-standin");
				return Path.Combine(dir, "playerprefs.json");
			}
		}

		internal static void Load() {
			_values = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
				: new Dictionary<string, string>();
		}

		static void Save() {
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(_values));
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return _values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { _values[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue) { string v; int i; return _values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static bool HasKey(string key) { return _values.ContainsKey(key); }
		public static void DeleteKey(string key) { _values.Remove(key); Save(); }
	}
}
