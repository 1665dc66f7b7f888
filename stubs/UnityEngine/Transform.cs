// Stand-in for UnityEngine.Transform (engine): the hierarchy and local/world position, rotation and scale, with real TRS maths.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		protected internal Transform() { }

		// ---- Local values ----

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

		// ---- World values ----

		public Vector3 position
		{
			get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
			set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get
			{
				Quaternion r = m_LocalRotation;
				for (Transform t = m_Parent; t != null; t = t.m_Parent) r = t.m_LocalRotation * r;
				return r;
			}
			set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

		// ---- Space conversions ----

		public Vector3 TransformPoint(Vector3 position)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				position = t.m_LocalPosition + t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, position);
			return position;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			if (m_Parent != null) position = m_Parent.InverseTransformPoint(position);
			return DivideScale(Quaternion.Inverse(m_LocalRotation) * (position - m_LocalPosition), m_LocalScale);
		}

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		static Vector3 DivideScale(Vector3 v, Vector3 s) =>
			new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);

		// ---- Movement ----

		public void Translate(Vector3 translation) => position += TransformDirection(translation);

		public void Rotate(Vector3 eulers) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

		public void LookAt(Transform target) => LookAt(target, Vector3.up);
		public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(direction, worldUp);
		}

		// ---- Hierarchy ----

		public Transform parent { get => m_Parent; set => SetParent(value, true); }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount => m_Children.Count;

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
			return m_Children[index];
		}

		public void SetParent(Transform parent) => SetParent(parent, true);

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (IsNull(parent)) parent = null;
			if (parent == m_Parent) return;
			if (parent != null && parent.IsChildOf(this))
			{
				Debug.LogError("Can't set the parent of '" + name + "' to one of its own children.");
				return;
			}
			GameObject go = m_GameObject;
			bool wasActive = go.activeInHierarchy;
			SetParentRaw(parent, worldPositionStays);
			if (go.activeInHierarchy != wasActive) Engine.SyncHierarchy(go);
		}

		// Changes the parent without any lifecycle message.
		internal void SetParentRaw(Transform parent, bool worldPositionStays)
		{
			Vector3 worldPosition = position, worldScale = lossyScale;
			Quaternion worldRotation = rotation;
			m_Parent?.m_Children.Remove(this);
			m_Parent = parent;
			parent?.m_Children.Add(this);
			if (!worldPositionStays) return;
			position = worldPosition;
			rotation = worldRotation;
			m_LocalScale = parent == null ? worldScale : DivideScale(worldScale, parent.lossyScale);
		}

		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (var child in current.m_Children)
					if (child.name == part) { next = child; break; }
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (t == parent) return true;
			return false;
		}

		/// <summary>
		/// A root transform gives 0 here; Unity gives its position among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);

		public void SetSiblingIndex(int index)
		{
			// A root is not reordered in this stub; Unity moves it among the scene's root objects.
			if (m_Parent == null) return;
			var siblings = m_Parent.m_Children;
			siblings.Remove(this);
			siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
		}

		public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
	}
}
