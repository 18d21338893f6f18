// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasGroup, CanvasRenderer): the UI canvas
// parts keep the values set on them; nothing is drawn.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		[field: SerializeField] public RenderMode renderMode { get; } = RenderMode.ScreenSpaceOverlay;
		[field: SerializeField] public Camera worldCamera { get; set; }
		[field: SerializeField] public float referencePixelsPerUnit { get; set; } = 100f;

		/// <summary>The screen, in pixels.</summary>
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		/// <summary>No layout or geometry is computed, so there is nothing to update.</summary>
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		[field: SerializeField] public bool interactable { get; } = true;
		[field: SerializeField] public bool blocksRaycasts { get; } = true;
		[field: SerializeField] public bool ignoreParentGroups { get; }
	}

	public sealed class CanvasRenderer : Component
	{
		Color m_Color = Color.white;
		Material m_Material;

		public void SetColor(Color color) { m_Color = color; }
		public Color GetColor() { return m_Color; }

		public Material GetMaterial() { return m_Material; }
	}
}
