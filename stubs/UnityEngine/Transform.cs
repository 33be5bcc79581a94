// Stand-in for the Unity engine: Transform (hierarchy and TRS math)
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Transform : Component, IEnumerable {
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform() { }

		internal virtual Vector3 LP { get => m_LocalPosition; set => m_LocalPosition = value; }
		internal virtual void CopyFrom(Transform o) { m_LocalPosition = o.LP; m_LocalRotation = o.m_LocalRotation; m_LocalScale = o.m_LocalScale; }

		public Vector3 localPosition { get => LP; set => LP = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
		public Vector3 position {
			get => m_Parent == null ? LP : m_Parent.TransformPoint(LP);
			set => LP = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
			set => m_LocalRotation = (m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value);
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Multiplies local scales down the chain and ignores rotation, so it differs from Unity
		/// under a rotated, non-uniformly scaled parent.
		/// </summary>
		public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 TransformPoint(Vector3 p) {
			p = LP + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? p : m_Parent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(m_LocalRotation) * (p - LP);
			return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public void Translate(Vector3 t) => position += TransformDirection(t);
		public void Rotate(Vector3 eulers) => localRotation = m_LocalRotation * Quaternion.Euler(eulers);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			var d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform parent { get => m_Parent; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			if (ReferenceEquals(p, m_Parent) || p == this || p != null && p.IsChildOf(this)) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			if (m_Parent != null) m_Parent.m_Children.Remove(this); else Engine.roots.Remove(m_GameObject);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this); else if (!m_GameObject.m_IsAsset) Engine.roots.Add(m_GameObject);
			if (worldPositionStays) {
				position = wp; rotation = wr;
				if (p != null) { var s = p.lossyScale; ws = new Vector3(Div(ws.x, s.x), Div(ws.y, s.y), Div(ws.z, s.z)); }
				m_LocalScale = ws;
			}
			Engine.Refresh(m_GameObject);
		}
		public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount => m_Children.Count;
		public Transform GetChild(int index) => m_Children[index];
		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }
		/// <summary>
		/// Walks a snapshot, so reparenting children inside a foreach still visits each one;
		/// Unity's live enumeration can skip some.
		/// </summary>
		public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
		/// <summary>Finds a child by name or path ("a/b"), inactive children included.</summary>
		public Transform Find(string n) {
			var t = this;
			foreach (var part in n.Split('/')) {
				Transform f = null;
				foreach (var c in t.m_Children) if (c.name == part) { f = c; break; }
				if (f == null) return null;
				t = f;
			}
			return t;
		}

		public int GetSiblingIndex() => m_Parent != null ? m_Parent.m_Children.IndexOf(this) : Engine.roots.IndexOf(m_GameObject);
		public void SetSiblingIndex(int index) {
			if (m_Parent == null) { var r = Engine.roots; if (r.Remove(m_GameObject)) r.Insert(System.Math.Clamp(index, 0, r.Count), m_GameObject); return; }
			var l = m_Parent.m_Children; l.Remove(this); l.Insert(System.Math.Clamp(index, 0, l.Count), this);
		}
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
	}

	public sealed class RectTransform : Transform {
		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100f, 100f);
		internal float m_Z;

		internal override void CopyFrom(Transform o) {
			base.CopyFrom(o);
			if (o is RectTransform r) { m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_Pivot = r.m_Pivot; m_AnchoredPosition = r.m_AnchoredPosition; m_SizeDelta = r.m_SizeDelta; m_Z = r.m_Z; }
			else LP = o.LP;
		}
		Vector2 ParentSize => m_Parent is RectTransform p ? p.rect.size : Vector2.zero;
		Vector2 AnchorRef {
			get {
				if (!(m_Parent is RectTransform p)) return Vector2.zero;
				Rect pr = p.rect;
				return new Vector2(pr.x + pr.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x), pr.y + pr.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
			}
		}
		internal override Vector3 LP {
			get { var a = AnchorRef + m_AnchoredPosition; return new Vector3(a.x, a.y, m_Z); }
			set { m_AnchoredPosition = (Vector2)value - AnchorRef; m_Z = value.z; }
		}

		public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
		public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
		public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
		public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
		public Rect rect {
			get {
				var s = m_SizeDelta + Vector2.Scale(m_AnchorMax - m_AnchorMin, ParentSize);
				return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y);
			}
		}
		public void GetWorldCorners(Vector3[] corners) {
			Vector2 a = rect.min, b = rect.max;
			corners[0] = TransformPoint(a); corners[1] = TransformPoint(new Vector3(a.x, b.y));
			corners[2] = TransformPoint(b); corners[3] = TransformPoint(new Vector3(b.x, a.y));
		}
	}
}
