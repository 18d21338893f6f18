// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset): assets read from a "Resources" folder beside the
// program (files matched by path without extension; text as TextAsset; .json into a ScriptableObject type when
// one is asked for), plus objects the start program registers under a path as prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset() : this("") { }

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes ?? new byte[0];
		}

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public string text
		{
			get
			{
				using (StreamReader r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
					return r.ReadToEnd();
			}
		}

		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static string s_Root = Path.Combine(AppContext.BaseDirectory, "Resources");
		internal static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		internal static string Normalize(string path)
		{
			path = (path ?? "").Replace('\\', '/').Trim('/');
			string ext = Path.GetExtension(path);
			return ext.Length > 0 && path.Length > ext.Length ? path.Substring(0, path.Length - ext.Length) : path;
		}

		internal static void ClearCache() { s_Cache.Clear(); }

		internal static void Reset()
		{
			s_Cache.Clear();
			s_Registered.Clear();
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = Normalize(path);
			Object o;
			if (s_Registered.TryGetValue(key, out o) && o != null && systemTypeInstance.IsInstanceOfType(o)) return o;
			string cacheKey = key + "|" + systemTypeInstance.FullName;
			if (s_Cache.TryGetValue(cacheKey, out o) && o != null) return o;
			string dir = Path.Combine(s_Root, Path.GetDirectoryName(key) ?? "");
			string file = Path.GetFileName(key);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
			{
				if (!string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase)) continue;
				if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				o = LoadFile(f, systemTypeInstance);
				if (o != null)
				{
					s_Cache[cacheKey] = o;
					return o;
				}
			}
			return null;
		}

		static Object LoadFile(string file, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject) && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
			{
				ScriptableObject so = ScriptableObject.CreateSilently(type);
				if (so == null) return null;
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
				so.name = name;
				ScriptableObject.SendCreated(so);
				return so;
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset(name, File.ReadAllBytes(file));
			return null;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			string key = Normalize(path);
			foreach (var kv in s_Registered)
				if ((key.Length == 0 || kv.Key.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase) || kv.Key.Equals(key, StringComparison.OrdinalIgnoreCase))
					&& kv.Value != null && systemTypeInstance.IsInstanceOfType(kv.Value)) list.Add(kv.Value);
			string dir = Path.Combine(s_Root, key);
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				{
					if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
					string rel = Path.GetRelativePath(s_Root, f).Replace('\\', '/');
					Object o = Load(rel, systemTypeInstance);
					if (o != null && !list.Contains(o)) list.Add(o);
				}
			return list.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
