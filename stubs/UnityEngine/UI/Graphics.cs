// Stand-in for the Unity engine (UnityEngine.UI graphics: Graphic, MaskableGraphic, Image,
// RawImage, Text, Mask, Shadow, Outline): the values set are kept and read back; nothing is drawn
// and no layout or mesh is built.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		[SerializeField] bool m_RaycastTarget = true;
		[NonSerialized] CanvasRenderer m_CanvasRenderer;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (m_CanvasRenderer == null || m_CanvasRenderer.gameObject != gameObject)
				{
					m_CanvasRenderer = GetComponent<CanvasRenderer>();
					if (m_CanvasRenderer == null) m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
				}
				return m_CanvasRenderer;
			}
		}

		/// <summary>The fade is not animated: the renderer's colour takes the target at once.</summary>
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			Color c = canvasRenderer.GetColor();
			if (useRGB) { c.r = targetColor.r; c.g = targetColor.g; c.b = targetColor.b; }
			if (useAlpha) c.a = targetColor.a;
			canvasRenderer.SetColor(c);
		}

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[NonSerialized] Sprite m_OverrideSprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		/// <summary>Sprite pixels per unit over the canvas' reference pixels per unit (100 by default).</summary>
		public float pixelsPerUnit
		{
			get
			{
				float spritePpu = overrideSprite != null ? overrideSprite.pixelsPerUnit : 100f;
				Canvas c = canvas;
				float refPpu = c != null ? c.referencePixelsPerUnit : 100f;
				return spritePpu / refPpu;
			}
		}
	}

	public class RawImage : MaskableGraphic
	{
	}

	public partial class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = string.Empty;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
		[field: SerializeField] public int fontSize { get; set; } = 14;
		[field: SerializeField] public float lineSpacing { get; } = 1f;

		/// <summary>Rough: half the font size per character of the longest line.</summary>
		public virtual float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (var line in m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
				return longest * fontSize * 0.5f;
			}
		}

		/// <summary>Rough: lines times the line height, wrapping at the rect's width when it has one.</summary>
		public virtual float preferredHeight
		{
			get
			{
				RectTransform rt = rectTransform;
				float width = rt != null ? rt.rect.width : 0f;
				float charWidth = fontSize * 0.5f;
				int lines = 0;
				foreach (var line in m_Text.Split('\n'))
				{
					float w = line.Length * charWidth;
					lines += width > 0f && w > width ? Mathf.CeilToInt(w / width) : 1;
				}
				return lines * fontSize * 1.15f * lineSpacing;
			}
		}
	}

	public class Mask : UIBehaviour
	{
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
	}

	public class Shadow : BaseMeshEffect
	{
		[field: SerializeField] public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
		[field: SerializeField] public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
	}

	public class Outline : Shadow { }
}
