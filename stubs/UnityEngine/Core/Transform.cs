// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform): the hierarchy (parent, ordered children,
// Find, siblings) and local/world position, rotation and scale computed through the parent chain with TRS math;
// RectTransform keeps its anchors, pivot, size and anchored position and derives rect/offsets from them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// World position, rotation and scale are never stored. Each read walks up the parent chain,
	/// and each write converts into the parent's local space, where Div maps a division by a zero
	/// scale to 0. SetParent with worldPositionStays records the world values first, restores them
	/// under the new parent, and calls the engine's active-changed hook when the move changes
	/// activeInHierarchy. A RectTransform stores its anchored position instead of a local position
	/// and derives localPosition from the parent rect on each read, so resizing the parent moves
	/// the child.
	/// </summary>
	public enum Space { Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		protected Transform() { }

		// ---- hierarchy ----
		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p != null && p.m_Destroyed) p = null;
			if (ReferenceEquals(p, m_Parent)) return;
			if (p != null && p.IsChildOf(this))
			{
				Debug.LogError("Cannot set the parent of '" + name + "': it would create a loop in the hierarchy.");
				return;
			}
			Vector3 wp = Vector3.zero, ws = Vector3.one;
			Quaternion wr = Quaternion.identity;
			if (worldPositionStays) { wp = position; wr = rotation; ws = lossyScale; }
			GameObject go = gameObject;
			bool wasActive = go.activeInHierarchy;
			UnityEngine.SceneManagement.Scene scene = go.scene;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else go.m_Scene = scene;
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			OnParentChanged();
			bool isActive = go.activeInHierarchy;
			if (wasActive != isActive) Engine.HierarchyActiveChanged(go, isActive);
		}

		internal virtual void OnParentChanged() { }

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null) return;
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.m_Children)
					if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (ReferenceEquals(t, p)) return true;
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_Children.Count; i++)
				yield return m_Children[i];
		}

		// ---- local values ----
		public Vector3 localPosition
		{
			get { return GetLocalPosition(); }
			set { SetLocalPosition(value); }
		}

		internal virtual Vector3 GetLocalPosition() { return m_LocalPosition; }
		internal virtual void SetLocalPosition(Vector3 v) { m_LocalPosition = v; }

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		// ---- world values ----
		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? q : m_Parent.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (q - localPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		/// <summary>Copies local values (for Instantiate).</summary>
		internal virtual void CopyValuesFrom(Transform src)
		{
			m_LocalPosition = src.m_LocalPosition;
			m_LocalRotation = src.m_LocalRotation;
			m_LocalScale = src.m_LocalScale;
		}

		/// <summary>Takes the place of another transform on the same GameObject (AddComponent&lt;RectTransform&gt;).</summary>
		internal void TakeOver(Transform old)
		{
			m_LocalRotation = old.m_LocalRotation;
			m_LocalScale = old.m_LocalScale;
			m_Parent = old.m_Parent;
			SetLocalPosition(old.GetLocalPosition());
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
			m_Children.AddRange(old.m_Children);
			foreach (Transform c in m_Children) c.m_Parent = this;
			old.m_Children.Clear();
			old.m_Parent = null;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchoredPosition = Vector2.zero;
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		float m_LocalZ;

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		Vector2 ParentSize()
		{
			RectTransform p = m_Parent as RectTransform;
			if (p == null) return Vector2.zero;
			Rect r = p.rect;
			return new Vector2(r.width, r.height);
		}

		/// <summary>The point in the parent's local space the anchored position is measured from.</summary>
		Vector2 AnchorReference()
		{
			RectTransform p = m_Parent as RectTransform;
			if (p == null) return Vector2.zero;
			Rect r = p.rect;
			float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
			float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
		}

		internal override Vector3 GetLocalPosition()
		{
			Vector2 a = AnchorReference();
			return new Vector3(m_AnchoredPosition.x + a.x, m_AnchoredPosition.y + a.y, m_LocalZ);
		}

		internal override void SetLocalPosition(Vector3 v)
		{
			Vector2 a = AnchorReference();
			m_AnchoredPosition = new Vector2(v.x - a.x, v.y - a.y);
			m_LocalZ = v.z;
		}

		public Rect rect
		{
			get
			{
				Vector2 ps = ParentSize();
				float w = m_SizeDelta.x + ps.x * (m_AnchorMax.x - m_AnchorMin.x);
				float h = m_SizeDelta.y + ps.y * (m_AnchorMax.y - m_AnchorMin.y);
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		public Vector2 offsetMin
		{
			get { return new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y); }
			set
			{
				Vector2 cur = offsetMin;
				Vector2 d = new Vector2(value.x - cur.x, value.y - cur.y);
				m_SizeDelta = new Vector2(m_SizeDelta.x - d.x, m_SizeDelta.y - d.y);
				m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + d.x * (1f - m_Pivot.x), m_AnchoredPosition.y + d.y * (1f - m_Pivot.y));
			}
		}

		public Vector2 offsetMax
		{
			get { return new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
			set
			{
				Vector2 cur = offsetMax;
				Vector2 d = new Vector2(value.x - cur.x, value.y - cur.y);
				m_SizeDelta = new Vector2(m_SizeDelta.x + d.x, m_SizeDelta.y + d.y);
				m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + d.x * m_Pivot.x, m_AnchoredPosition.y + d.y * m_Pivot.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 ps = ParentSize();
			if (axis == Axis.Horizontal)
				m_SizeDelta = new Vector2(size - ps.x * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y);
			else
				m_SizeDelta = new Vector2(m_SizeDelta.x, size - ps.y * (m_AnchorMax.y - m_AnchorMin.y));
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
				return;
			}
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			if (fourCornersArray == null || fourCornersArray.Length < 4) return;
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		internal override void CopyValuesFrom(Transform src)
		{
			base.CopyValuesFrom(src);
			RectTransform r = src as RectTransform;
			if (r == null) return;
			m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_AnchoredPosition = r.m_AnchoredPosition;
			m_SizeDelta = r.m_SizeDelta; m_Pivot = r.m_Pivot; m_LocalZ = r.m_LocalZ;
		}
	}
}
