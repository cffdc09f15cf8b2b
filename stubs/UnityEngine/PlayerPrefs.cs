// Stand-in for UnityEngine's PlayerPrefs (no device preference store here): typed key/value pairs kept in a
// JSON file, PlayerPrefs.json under Application.persistentDataPath, written again after every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal const string FileName = "PlayerPrefs.json";

		sealed class Entry
		{
			public string type { get; set; }	// "int", "float" or "string"
			public string value { get; set; }
		}

		static readonly object s_Lock = new object();
		static Dictionary<string, Entry> s_Data;
		static string s_Path;

		/// <summary>Drops the cache, so the next access reads the file under the current data root.</summary>
		internal static void Reload()
		{
			lock (s_Lock)
			{
				s_Data = null;
				s_Path = null;
			}
		}

		/// <summary>The file the values are kept in.</summary>
		internal static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			Entry e = Find(key, "int");
			int v;
			return e != null && int.TryParse(e.value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static float GetFloat(string key, float defaultValue)
		{
			Entry e = Find(key, "float");
			float v;
			return e != null && float.TryParse(e.value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, string.Empty); }

		public static string GetString(string key, string defaultValue)
		{
			Entry e = Find(key, "string");
			return e != null ? e.value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "int", value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value)
		{
			Set(key, "string", value ?? string.Empty);
		}

		public static bool HasKey(string key)
		{
			lock (s_Lock)
			{
				return key != null && Data().ContainsKey(key);
			}
		}

		public static void DeleteAll()
		{
			lock (s_Lock)
			{
				Data().Clear();
				Write();
			}
		}

		// A value stored under another type reads as missing, as in Unity.
		static Entry Find(string key, string type)
		{
			lock (s_Lock)
			{
				Entry e;
				if (key == null || !Data().TryGetValue(key, out e) || e.type != type) return null;
				return e;
			}
		}

		static void Set(string key, string type, string value)
		{
			if (key == null) throw new ArgumentNullException("key");
			lock (s_Lock)
			{
				Data()[key] = new Entry { type = type, value = value };
				Write();
			}
		}

		static Dictionary<string, Entry> Data()
		{
			string path = FilePath;
			if (s_Data != null && s_Path == path) return s_Data;
			s_Path = path;
			s_Data = new Dictionary<string, Entry>(StringComparer.Ordinal);
			if (File.Exists(path))
			{
				try
				{
					Dictionary<string, Entry> read = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path));
					if (read != null)
					{
						foreach (KeyValuePair<string, Entry> kv in read)
						{
							if (kv.Value != null && kv.Value.type != null) s_Data[kv.Key] = new Entry { type = kv.Value.type, value = kv.Value.value ?? string.Empty };
						}
					}
				}
				catch (Exception ex)
				{
					Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + ex.Message);
				}
			}
			return s_Data;
		}

		// Written to a temporary file, then moved over the old one, so a crash leaves a whole file.
		static void Write()
		{
			string path = s_Path ?? FilePath;
			string dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			string tmp = path + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(s_Data, new JsonSerializerOptions { WriteIndented = true }));
			File.Move(tmp, path, true);
		}
	}
}
