// Stand-in for the Unity engine (UnityEngine.Input, Touch, TouchPhase, KeyCode): keys pressed through
// EngineHost.PressKey are down for the next frame only; no touches, no mouse buttons and the mouse at zero.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	public enum KeyCode
	{
		Escape = 27,
		Space = 32,
		Alpha1 = 49, Alpha2 = 50, Alpha3 = 51,
		UpArrow = 273,
		RightArrow = 275,
		LeftArrow = 276,
		Mouse0 = 323
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

		internal static void Press(KeyCode key)
		{
			lock (s_Queued) s_Queued.Add(key);
		}

		/// <summary>Keys pressed since the last frame are down in this one.</summary>
		internal static void BeginFrame()
		{
			s_Down.Clear();
			lock (s_Queued)
			{
				s_Down.UnionWith(s_Queued);
				s_Queued.Clear();
			}
		}

		internal static void Reset()
		{
			lock (s_Queued) s_Queued.Clear();
			s_Down.Clear();
		}

		public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }

		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }

		public static Touch GetTouch(int index)
		{
			throw new UnityException("Index out of bounds.");
		}
	}
}
