// Stand-in for the Unity engine (immediate-mode GUI: GUI, GUILayout, GUIStyle, GUIContent, GUISkin,
// GUILayoutOption, TextAnchor): nothing is drawn and no control is ever clicked, so controls give
// back their input values; the GUI state set by the caller is kept.
namespace UnityEngine
{
	public enum TextAnchor
	{
		MiddleLeft = 3
	}

	public class GUIContent
	{
		public GUIContent() { text = string.Empty; }

		public string text { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyle() { name = string.Empty; }

		public GUIStyle(GUIStyle other)
		{
			// Only name and alignment are copied, as they are the only settings this stub keeps;
			// Unity's copy constructor copies every setting of the style.
			name = other.name;
			alignment = other.alignment;
		}

		public string name { get; set; }
		public TextAnchor alignment { get; set; }

		/// A style named by a string, as in GUILayout.BeginHorizontal("box").
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	public sealed class GUISkin : ScriptableObject
	{
		private readonly GUIStyle m_Label = new GUIStyle { name = "label" };

		public GUIStyle label { get { return m_Label; } }
	}

	public sealed class GUILayoutOption
	{
		internal readonly float width;

		internal GUILayoutOption(float width) { this.width = width; }
	}

	public class GUI
	{
		private static Color s_Color = Color.white;
		private static Color s_BackgroundColor = Color.white;
		private static Color s_ContentColor = Color.white;
		private static bool s_Enabled = true;
		private static string s_Tooltip = string.Empty;
		private static GUISkin s_Skin;

		public static Color color { get { return s_Color; } set { s_Color = value; } }
		public static Color backgroundColor { get { return s_BackgroundColor; } set { s_BackgroundColor = value; } }
		public static Color contentColor { get { return s_ContentColor; } set { s_ContentColor = value; } }
		public static bool enabled { get { return s_Enabled; } set { s_Enabled = value; } }
		public static string tooltip { get { return s_Tooltip; } set { s_Tooltip = value ?? string.Empty; } }

		public static GUISkin skin
		{
			get
			{
				// Made on first read as a new skin holding only a label style, not Unity's
				// built-in skin with its fonts and images.
				if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>();
				return s_Skin;
			}
		}

		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }

		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Space(float pixels) { }
		public static void Label(string text, params GUILayoutOption[] options) { }

		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return false; }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }

		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
	}
}
