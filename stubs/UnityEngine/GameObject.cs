// Stand-in for UnityEngine.GameObject (engine): components, active state, tag, layer, component search, messages and the static Find helpers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		string m_Name;
		internal Transform m_Transform;
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		internal bool m_Dying;
		string m_Tag = "Untagged";

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
			: this(name, components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform())
		{
			if (components == null) return;
			foreach (var type in components)
				if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
		}

		// A bare object with the given transform and no other component; no lifecycle message is sent.
		internal GameObject(string name, Transform transform)
		{
			m_Name = name;
			m_Transform = transform;
			transform.m_GameObject = this;
			m_Components.Add(transform);
			Engine.Register(this);
		}

		internal override string GetName() => m_Name;
		internal override void SetName(string value) => m_Name = value;

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is kept here, whereas Unity accepts only layers 0 to 31 and logs an error for
		/// any other value.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get => m_Tag;
			// Any string is accepted here, and null or empty becomes Untagged; Unity rejects a tag
			// that is not defined in the Tag Manager.
			set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
		}

		public bool activeSelf => m_ActiveSelf;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		// The host's holder of prefabs: a prefab under it is an asset, outside any scene, so a search
		// of its children counts their own active state up to the prefab, not the holder's.
		internal bool m_PrefabHolder;

		bool ActiveForSearch
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					if (t.m_GameObject.m_PrefabHolder) return true;
					if (!t.m_GameObject.m_ActiveSelf) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy) Engine.SyncHierarchy(this);
		}

		// ---- Components ----

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed) return null;
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
					return RectTransform.ReplaceTransform(this);
				Debug.LogError("Can't add component '" + componentType.Name + "' to " + m_Name + " because such a component is already added to the game object!");
				return null;
			}
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent asking for invalid type '" + componentType.Name + "'");
				return null;
			}
			AddRequiredComponents(componentType);
			var c = (Component)Activator.CreateInstance(componentType, true);
			ObjectCopier.FillSerializedDefaults(c);
			c.m_GameObject = this;
			m_Components.Add(c);
			Engine.SyncComponent(c);
			return c;
		}

		// [RequireComponent(typeof(X))] on the type or its bases adds X first when it is missing.
		void AddRequiredComponents(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var data in t.GetCustomAttributesData())
				{
					if (data.AttributeType.Name != "RequireComponent") continue;
					foreach (var arg in data.ConstructorArguments)
						if (arg.Value is Type required && GetComponent(required) == null)
							AddComponent(required);
				}
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>() => ToArray<T>(Collect(typeof(T), this, false, 0));

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			var list = Collect(type, this, includeInactive, 1);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => ToArray<T>(Collect(typeof(T), this, includeInactive, -1));

		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

		public Component GetComponentInParent(Type type, bool includeInactive = false)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy) continue;
				var c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		// depth: 0 = this object only, 1 = first match in this object and its children, -1 = all in this object and its children.
		static List<Component> Collect(Type type, GameObject go, bool includeInactive, int depth)
		{
			var list = new List<Component>();
			CollectInto(type, go, includeInactive, depth, list);
			return list;
		}

		static void CollectInto(Type type, GameObject go, bool includeInactive, int depth, List<Component> list)
		{
			if (depth != 0 && !includeInactive && !go.ActiveForSearch) return;
			foreach (var c in go.m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
				{
					list.Add(c);
					if (depth == 1) return;
				}
			if (depth == 0) return;
			foreach (var child in go.m_Transform.m_Children)
			{
				CollectInto(type, child.m_GameObject, includeInactive, depth, list);
				if (depth == 1 && list.Count > 0) return;
			}
		}

		static T[] ToArray<T>(List<Component> list)
		{
			var result = new T[list.Count];
			for (int i = 0; i < list.Count; i++) result[i] = (T)(object)list[i];
			return result;
		}

		// ---- Messages ----

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Engine.SendMessageTo(this, methodName, parameter);
			foreach (var child in Collect(typeof(Transform), this, false, -1))
				if (child != m_Transform && Engine.SendMessageTo(child.m_GameObject, methodName, parameter)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// ---- Static finds (active objects only, as Unity) ----

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (var go in Engine.Objects)
				{
					if (go.m_Transform.m_Parent != null || go.m_Name != rootName || !go.activeInHierarchy) continue;
					if (slash < 0) return go;
					var t = go.m_Transform.Find(path.Substring(slash + 1));
					if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (var go in Engine.Objects)
				if (go.m_Name == name && go.activeInHierarchy) return go;
			return null;
		}
	}
}
