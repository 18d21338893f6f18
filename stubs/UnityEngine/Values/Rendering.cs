// Stand-in for the Unity engine (renderers, materials, shaders, textures, sprites, meshes, lights):
// these keep the values set on them and give them back; nothing is drawn. Textures have no pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

		/// The same name always gives the same id.
		public static int PropertyToID(string name)
		{
			lock (s_Ids)
			{
				int id;
				if (!s_Ids.TryGetValue(name, out id))
				{
					id = s_Ids.Count + 1;
					s_Ids[name] = id;
				}
				return id;
			}
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

		/// The renderer whose own copy this is (made by Renderer.material), if any.
		internal Renderer owner;

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (KeyValuePair<int, object> kv in source.m_Values) m_Values[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return Get<Texture>(Shader.PropertyToID("_MainTex")); } }

		private T Get<T>(int id)
		{
			object v;
			return m_Values.TryGetValue(id, out v) && v is T ? (T)v : default(T);
		}

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { m_Values[nameID] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { return Get<Color>(nameID); }

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { return Get<float>(nameID); }

		public void SetVector(int nameID, Vector4 value) { m_Values[nameID] = value; }
	}

	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		protected Texture() { }

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			m_Width = width;
			m_Height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; }
	}

	public sealed class Sprite : Object
	{
		private Sprite() { }

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// In pixels from the bottom-left of rect.
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		/// pivot is relative to rect (0..1); a rect outside the texture fails with null.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if (texture == null) throw new ArgumentNullException("texture");
			if (rect.x < 0f || rect.y < 0f || rect.xMax > texture.width || rect.yMax > texture.height)
			{
				Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
				return null;
			}
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.pixelsPerUnit = pixelsPerUnit;
			return s;
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
	}

	public class Renderer : Component
	{
		private bool m_Enabled = true;
		private Material m_SharedMaterial;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; } }

		/// The first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (m_SharedMaterial == null) return null;
				if (!ReferenceEquals(m_SharedMaterial.owner, this))
				{
					Material copy = new Material(m_SharedMaterial);
					copy.name = m_SharedMaterial.name + " (Instance)";
					copy.owner = this;
					m_SharedMaterial = copy;
				}
				return m_SharedMaterial;
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		private Color m_Color = Color.white;

		public Sprite sprite { get; }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public sealed class Mesh : Object
	{
		private Color[] m_Colors = new Color[0];

		/// The filter whose own copy this is (made by MeshFilter.mesh), if any.
		internal MeshFilter owner;

		public Mesh() { }

		internal Mesh(Mesh source)
		{
			name = source.name;
			m_Colors = (Color[])source.m_Colors.Clone();
		}

		/// Copies in and out, as the engine does.
		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_SharedMesh;

		public Mesh sharedMesh { get { return m_SharedMesh; } }

		/// The first read gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (m_SharedMesh == null) return null;
				if (!ReferenceEquals(m_SharedMesh.owner, this))
				{
					Mesh copy = new Mesh(m_SharedMesh);
					copy.name = m_SharedMesh.name + " Instance";
					copy.owner = this;
					m_SharedMesh = copy;
				}
				return m_SharedMesh;
			}
		}
	}

	public sealed class Light : Behaviour
	{
		private Color m_Color = Color.white;

		public Color color { get { return m_Color; } set { m_Color = value; } }
	}
}
