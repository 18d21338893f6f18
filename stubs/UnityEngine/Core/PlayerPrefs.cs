// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): int/float/string values per key kept in a JSON file
// (PlayerPrefs.json) under Application.persistentDataPath, read lazily, written by Save and on quit.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Values live in one dictionary that is filled from the JSON file on first access and guarded
	/// by s_Lock, with each entry stored as a type and value pair. An unreadable file only logs a
	/// warning and keeps whatever entries were read before the error. Save writes a .tmp file and
	/// moves it over the old one.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly object s_Lock = new object();
		static Dictionary<string, object> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				string path = FilePath;
				if (!File.Exists(path)) return s_Values;
				try
				{
					JObject root = JObject.Parse(File.ReadAllText(path));
					foreach (var p in root.Properties())
					{
						JObject e = p.Value as JObject;
						if (e == null) continue;
						string t = (string)e["type"];
						JToken v = e["value"];
						if (t == "int") s_Values[p.Name] = (int)v;
						else if (t == "float") s_Values[p.Name] = (float)(double)v;
						else s_Values[p.Name] = (string)v ?? "";
					}
				}
				catch (Exception ex)
				{
					Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + ex.Message);
				}
				return s_Values;
			}
		}

		internal static void DropCache()
		{
			lock (s_Lock) s_Values = null;
		}

		static void Set(string key, object value)
		{
			lock (s_Lock) Values[key] = value;
		}

		static bool TryGet<T>(string key, out T value)
		{
			lock (s_Lock)
			{
				object o;
				if (key != null && Values.TryGetValue(key, out o) && o is T)
				{
					value = (T)o;
					return true;
				}
			}
			value = default(T);
			return false;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return TryGet(key, out v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { float v; return TryGet(key, out v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return TryGet(key, out v) ? v : defaultValue; }

		public static bool HasKey(string key)
		{
			lock (s_Lock) return key != null && Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock) if (key != null) Values.Remove(key);
		}

		public static void Save()
		{
			lock (s_Lock)
			{
				if (s_Values == null) return;
				JObject root = new JObject();
				foreach (var kv in s_Values)
				{
					string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
					JToken value = kv.Value is float ? new JValue((double)(float)kv.Value) : JToken.FromObject(kv.Value);
					root[kv.Key] = new JObject { ["type"] = type, ["value"] = value };
				}
				string path = FilePath;
				string tmp = path + ".tmp";
				File.WriteAllText(tmp, root.ToString(Formatting.Indented));
				File.Move(tmp, path, true);
			}
		}
	}
}
