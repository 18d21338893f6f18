// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasGroup, CanvasRenderer): the UI canvas
// parts keep the values set on them; nothing is drawn.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		[field: SerializeField] public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
		[field: SerializeField] public int sortingOrder { get; set; }
		[field: SerializeField] public bool overrideSorting { get; set; }
		[field: SerializeField] public Camera worldCamera { get; set; }
		[field: SerializeField] public float scaleFactor { get; set; } = 1f;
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
		[field: SerializeField] public bool interactable { get; set; } = true;
		[field: SerializeField] public bool blocksRaycasts { get; set; } = true;
		[field: SerializeField] public bool ignoreParentGroups { get; set; }
	}

	public sealed class CanvasRenderer : Component
	{
		Color m_Color = Color.white;
		Material m_Material;
		Texture m_Texture;

		public void SetColor(Color color) { m_Color = color; }
		public Color GetColor() { return m_Color; }

		public void SetAlpha(float alpha) { m_Color.a = alpha; }
		public float GetAlpha() { return m_Color.a; }

		public void SetMaterial(Material material, Texture texture) { m_Material = material; m_Texture = texture; }
		public Material GetMaterial() { return m_Material; }
	}
}
