// Stand-in for UnityEngine.Component (engine): the part of a GameObject; forwards name and component search to its object.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		// Lifecycle state kept by the engine (messages go to MonoBehaviours only).
		internal bool m_Awoken, m_EnabledCalled, m_Started, m_StartQueued, m_Dying;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.m_Transform;

		internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();

		internal override void SetName(string value)
		{
			if (m_GameObject != null) m_GameObject.name = value;
			else base.SetName(value);
		}

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type t, bool includeInactive) => m_GameObject.GetComponentInChildren(t, includeInactive);
		public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
	}
}
