// Stand-in for the Unity engine (UnityEngine.Camera, RectTransformUtility, RenderMode): a camera
// that keeps its projection settings and maps between world and screen points with plain math over
// the Screen size. Nothing is rendered, so Camera.current (the camera being rendered) is null.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public class Camera : Behaviour
	{
		private bool m_Orthographic;
		private float m_OrthographicSize = 5f;
		private float m_FieldOfView = 60f;

		/// The first enabled camera on an active object (the stand-in has no tags).
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled) return c;
				return null;
			}
		}

		public static Camera current { get { return null; } }

		public bool orthographic { get { return m_Orthographic; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float fieldOfView { get { return m_FieldOfView; } }

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public Rect pixelRect { get { return new Rect(0f, 0f, pixelWidth, pixelHeight); } }
		public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

		/// Half the visible height at view depth z, in world units.
		private float HalfHeight(float z)
		{
			return m_Orthographic ? m_OrthographicSize : z * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 v = Quaternion.Inverse(t.rotation) * (position - t.position);
			float halfH = HalfHeight(v.z);
			if (halfH == 0f) return new Vector3(pixelWidth * 0.5f, pixelHeight * 0.5f, v.z);
			float nx = v.x / (halfH * aspect), ny = v.y / halfH;
			return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, v.z);
		}
	}

	public sealed class RectTransformUtility
	{
		/// With no camera (an overlay canvas) world and screen coordinates are the same.
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}
	}
}
