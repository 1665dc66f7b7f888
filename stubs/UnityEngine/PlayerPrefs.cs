// Stand-in for UnityEngine.PlayerPrefs (engine): a real file store, playerprefs.json in the GAME_DATA folder, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static string file;
		static Dictionary<string, int> ints;
		static Dictionary<string, float> floats;
		static Dictionary<string, string> strings;

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) { lock (gate) { Load(); return ints.TryGetValue(key, out var v) ? v : defaultValue; } }
		public static float GetFloat(string key, float defaultValue) { lock (gate) { Load(); return floats.TryGetValue(key, out var v) ? v : defaultValue; } }
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) { lock (gate) { Load(); return strings.TryGetValue(key, out var v) ? v : defaultValue; } }

		/// <summary>
		/// Each set rewrites the whole file at once, whereas Unity keeps changes in memory until
		/// PlayerPrefs.Save or a normal quit.
		/// </summary>
		public static void SetInt(string key, int value) { lock (gate) { Remove(key); ints[key] = value; Write(); } }
		public static void SetFloat(string key, float value) { lock (gate) { Remove(key); floats[key] = value; Write(); } }
		public static void SetString(string key, string value) { lock (gate) { Remove(key); strings[key] = value ?? ""; Write(); } }
		public static void DeleteAll() { lock (gate) { Load(); ints.Clear(); floats.Clear(); strings.Clear(); Write(); } }

		// Host/test hook: forget what is cached and read the store again from the (current) GAME_DATA folder.
		public static void ReloadFromDisk() { lock (gate) { file = null; Load(); } }

		static void Remove(string key)
		{
			Load();
			ints.Remove(key);
			floats.Remove(key);
			strings.Remove(key);
		}

		static void Load()
		{
			if (file != null) return;
			// Unity keeps prefs in a platform store, such as the registry on Windows or a plist on
			// macOS, not in a JSON file under persistentDataPath.
			file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
			ints = new Dictionary<string, int>();
			floats = new Dictionary<string, float>();
			strings = new Dictionary<string, string>();
			if (!File.Exists(file)) return;
			try
			{
				var root = JsonNode.Parse(File.ReadAllText(file)).AsObject();
				foreach (var p in root["int"]?.AsObject() ?? new JsonObject()) ints[p.Key] = p.Value.GetValue<int>();
				foreach (var p in root["float"]?.AsObject() ?? new JsonObject())
					floats[p.Key] = p.Value.GetValueKind() == JsonValueKind.String
						? float.Parse(p.Value.GetValue<string>(), CultureInfo.InvariantCulture) : p.Value.GetValue<float>();
				foreach (var p in root["string"]?.AsObject() ?? new JsonObject()) strings[p.Key] = p.Value.GetValue<string>();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("PlayerPrefs: unreadable " + file + ", starting empty: " + e.Message);
			}
		}

		static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			var tmp = file + ".tmp";
			using (var stream = File.Create(tmp))
			using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				w.WriteStartObject();
				w.WriteStartObject("int");
				foreach (var p in ints) w.WriteNumber(p.Key, p.Value);
				w.WriteEndObject();
				w.WriteStartObject("float");
				foreach (var p in floats)
				{
					if (float.IsFinite(p.Value)) w.WriteNumber(p.Key, p.Value);
					else w.WriteString(p.Key, p.Value.ToString(CultureInfo.InvariantCulture));
				}
				w.WriteEndObject();
				w.WriteStartObject("string");
				foreach (var p in strings) w.WriteString(p.Key, p.Value);
				w.WriteEndObject();
				w.WriteEndObject();
			}
			File.Move(tmp, file, true);
		}
	}
}
