// Stand-in for the Unity engine (UnityEngine.Input, Touch, TouchPhase, KeyCode): a device with nothing pressed,
// no touches and the mouse at zero.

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
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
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
