// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset): assets read from a "Resources" folder beside the
// program (files matched by path without extension; text as TextAsset; .json into a ScriptableObject type when
// one is asked for).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Load checks a cache keyed by extensionless path plus requested type. On a miss it takes the
	/// first same-named non-.meta file that LoadFile can turn into that type: a .json file becomes
	/// a concrete ScriptableObject subtype, and otherwise the file becomes a TextAsset.
	/// </summary>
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
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = Normalize(path);
			Object o;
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

		public static AsyncOperation UnloadUnusedAssets()
		{
			// This completes at once and releases nothing, cached assets included, unlike Unity,
			// which unloads assets nothing references.
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
