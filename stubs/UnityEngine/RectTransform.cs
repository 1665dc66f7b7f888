// Stand-in for UnityEngine.RectTransform (engine): a Transform with anchors, pivot and size; rect and anchoredPosition follow the parent's rect.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

		public Vector2 anchorMin { get => m_AnchorMin; set { Vector2 p = anchoredPosition; m_AnchorMin = value; anchoredPosition = p; } }
		public Vector2 anchorMax { get => m_AnchorMax; set { Vector2 p = anchoredPosition; m_AnchorMax = value; anchoredPosition = p; } }

		Vector2 ParentSize => m_Parent is RectTransform p ? p.rect.size : Vector2.zero;

		public Rect rect
		{
			get
			{
				Vector2 parentSize = ParentSize;
				float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * parentSize.x;
				float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * parentSize.y;
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		// The point of the parent's rect that anchoredPosition is measured from.
		Vector2 AnchorReference()
		{
			if (!(m_Parent is RectTransform p)) return Vector2.zero;
			Rect r = p.rect;
			return new Vector2(
				r.x + (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x) * r.width,
				r.y + (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y) * r.height);
		}

		public Vector2 anchoredPosition
		{
			get { Vector2 a = AnchorReference(); return new Vector2(m_LocalPosition.x - a.x, m_LocalPosition.y - a.y); }
			set { Vector2 a = AnchorReference(); m_LocalPosition = new Vector3(a.x + value.x, a.y + value.y, m_LocalPosition.z); }
		}

		// AddComponent<RectTransform>() on an object with a plain Transform: the new one takes its place,
		// keeping parent, sibling index, children and local values.
		internal static RectTransform ReplaceTransform(GameObject go)
		{
			Transform old = go.m_Transform;
			var rt = new RectTransform
			{
				m_LocalPosition = old.m_LocalPosition,
				m_LocalRotation = old.m_LocalRotation,
				m_LocalScale = old.m_LocalScale,
				m_Parent = old.m_Parent,
				m_GameObject = go,
			};
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			foreach (var child in old.m_Children)
			{
				child.m_Parent = rt;
				rt.m_Children.Add(child);
			}
			old.m_Children.Clear();
			go.m_Transform = rt;
			go.m_Components[go.m_Components.IndexOf(old)] = rt;
			old.MarkDestroyed();
			return rt;
		}
	}
}
