// Stand-in for the Unity engine (UnityEngine.UI layout: LayoutElement, layout groups,
// ContentSizeFitter, AspectRatioFitter, CanvasScaler, LayoutRebuilder, LayoutUtility): the values
// set are kept and read back. No layout pass runs; LayoutUtility answers from the LayoutElement
// and Text values on the object, and ContentSizeFitter sizes its own rect when called.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		float minWidth { get; }
		float preferredWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		int layoutPriority { get; }
	}

	public interface ILayoutController
	{
		void SetLayoutHorizontal();
		void SetLayoutVertical();
	}

	public interface ILayoutSelfController : ILayoutController { }
	public interface ILayoutGroup : ILayoutController { }

	public interface ILayoutIgnorer
	{
		bool ignoreLayout { get; }
	}

	public partial class Text : ILayoutElement
	{
		public virtual float minWidth { get { return 0f; } }
		public virtual float minHeight { get { return 0f; } }
		public virtual int layoutPriority { get { return 0; } }
	}

	public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
	{
		[field: SerializeField] public virtual bool ignoreLayout { get; set; }
		[field: SerializeField] public virtual float minWidth { get; set; } = -1f;
		[field: SerializeField] public virtual float minHeight { get; set; } = -1f;
		[field: SerializeField] public virtual float preferredWidth { get; set; } = -1f;
		[field: SerializeField] public virtual float preferredHeight { get; set; } = -1f;
		[field: SerializeField] public virtual int layoutPriority { get; set; } = 1;
	}

	public abstract class LayoutGroup : UIBehaviour, ILayoutGroup
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();

		public RectOffset padding { get { return m_Padding; } }

		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[field: SerializeField] public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		[field: SerializeField] public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
	}

	public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
	{
		public enum FitMode { Unconstrained, MinSize }

		[field: SerializeField] public FitMode horizontalFit { get; }
		[field: SerializeField] public FitMode verticalFit { get; }

		/// <summary>Sets the rect's width to the min or preferred width from LayoutUtility.</summary>
		public virtual void SetLayoutHorizontal() { Fit(0, horizontalFit); }
		public virtual void SetLayoutVertical() { Fit(1, verticalFit); }

		void Fit(int axis, FitMode fit)
		{
			var rt = transform as RectTransform;
			if (fit == FitMode.Unconstrained || rt == null) return;
			float size = fit == FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis);
			rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}

		/// <summary>No layout pass runs, so nothing is queued.</summary>
		protected void SetDirty() { }
	}

	public class AspectRatioFitter : UIBehaviour
	{
		[field: SerializeField] public float aspectRatio { get; set; } = 1f;
	}

	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] float m_ReferencePixelsPerUnit = 100f;

		[field: SerializeField] public float dynamicPixelsPerUnit { get; set; } = 1f;

		/// <summary>Also given to the Canvas on the same object, as Unity's scaler does.</summary>
		public float referencePixelsPerUnit
		{
			get { return m_ReferencePixelsPerUnit; }
			set
			{
				m_ReferencePixelsPerUnit = value;
				var canvas = GetComponent<Canvas>();
				if (canvas != null) canvas.referencePixelsPerUnit = value;
			}
		}
	}

	/// <summary>No layout pass runs here: rebuild requests do nothing.</summary>
	public class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}

	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis) { return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect); }
		public static float GetPreferredSize(RectTransform rect, int axis) { return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect); }

		public static float GetMinWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.minWidth, 0f); }
		public static float GetMinHeight(RectTransform rect) { return GetLayoutProperty(rect, e => e.minHeight, 0f); }
		public static float GetPreferredWidth(RectTransform rect) { return Mathf.Max(GetMinWidth(rect), GetLayoutProperty(rect, e => e.preferredWidth, 0f)); }
		public static float GetPreferredHeight(RectTransform rect) { return Mathf.Max(GetMinHeight(rect), GetLayoutProperty(rect, e => e.preferredHeight, 0f)); }

		/// <summary>
		/// The value from the active layout elements on the object: the highest priority wins, the
		/// largest value among equals; negative values count as unset.
		/// </summary>
		public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
		{
			if (rect == null) return 0f;
			float result = defaultValue;
			int priority = int.MinValue;
			foreach (var c in rect.GetComponents<Component>())
			{
				var e = c as ILayoutElement;
				if (e == null) continue;
				var b = c as Behaviour;
				if (b != null && !b.isActiveAndEnabled) continue;
				var ignorer = c as ILayoutIgnorer;
				if (ignorer != null && ignorer.ignoreLayout) continue;
				float v = property(e);
				if (v < 0f) continue;
				if (e.layoutPriority > priority) { priority = e.layoutPriority; result = v; }
				else if (e.layoutPriority == priority && v > result) result = v;
			}
			return result;
		}
	}
}
