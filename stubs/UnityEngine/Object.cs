// Stand-in for UnityEngine.Object (engine): name, instance id, Unity's null for destroyed objects, Instantiate, Destroy, DontDestroyOnLoad, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		/// <summary>
		/// Entries are held weakly, so an object that no managed code references drops out once it
		/// is collected. FindObjectFromInstanceID then gives null and LiveAssets skips it. In
		/// Unity, a native object such as a material made at run time lives on until it is
		/// destroyed or unloaded, whatever managed references remain.
		/// </summary>
		static readonly Dictionary<int, WeakReference<Object>> s_Live = new Dictionary<int, WeakReference<Object>>();

		int m_InstanceID;
		string m_Name = "";
		internal bool m_Destroyed;

		public Object()
		{
			EnsureId();
		}

		// Objects made without a constructor (copies of types without one) get their id here.
		internal void EnsureId()
		{
			if (m_InstanceID != 0) return;
			lock (s_Live)
			{
				// Objects made at run time have negative ids, as in Unity.
				m_InstanceID = -(++s_NextId);
				s_Live[m_InstanceID] = new WeakReference<Object>(this);
			}
		}

		internal void MarkDestroyed()
		{
			m_Destroyed = true;
			lock (s_Live) s_Live.Remove(m_InstanceID);
		}

		internal static Object FindObjectFromInstanceID(int id)
		{
			lock (s_Live)
				return s_Live.TryGetValue(id, out var r) && r.TryGetTarget(out var o) && !o.m_Destroyed ? o : null;
		}

		// Live objects that are neither GameObjects nor components (ScriptableObjects, materials…).
		internal static List<Object> LiveAssets()
		{
			var list = new List<Object>();
			lock (s_Live)
			{
				var dead = new List<int>();
				foreach (var pair in s_Live)
				{
					if (!pair.Value.TryGetTarget(out var o)) dead.Add(pair.Key);
					else if (!o.m_Destroyed && !(o is GameObject) && !(o is Component)) list.Add(o);
				}
				foreach (int id in dead) s_Live.Remove(id);
			}
			list.Sort((a, b) => a.m_InstanceID.CompareTo(b.m_InstanceID));
			return list;
		}

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => m_Name;
		internal virtual void SetName(string value) => m_Name = value;

		public int GetInstanceID() => m_InstanceID;
		public override int GetHashCode() => m_InstanceID;

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override string ToString() => name + " (" + GetType().FullName + ")";

		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public static implicit operator bool(Object exists) => !IsNull(exists);

		// ---- Instantiate ----

		public static Object Instantiate(Object original) => ObjectCopier.Copy(original, null, true, null, null);
		public static Object Instantiate(Object original, Transform parent) => ObjectCopier.Copy(original, parent, false, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => ObjectCopier.Copy(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => ObjectCopier.Copy(original, parent, true, position, rotation);

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		// ---- Destroy ----

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go)) return;
			if (go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_DontDestroyOnLoad = true;
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
		public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
		public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);

		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			var all = Engine.FindAll(type, includeInactive, true);
			return all.Count > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T), false);
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => (T[])FindObjectsOfType(typeof(T), includeInactive);
		public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);

		// The array's element type is the one asked for, so `(GameObject[])FindObjectsOfType(typeof(GameObject))` works as in Unity.
		public static Object[] FindObjectsOfType(Type type, bool includeInactive)
		{
			var all = Engine.FindAll(type, includeInactive, false);
			var result = (Object[])Array.CreateInstance(type, all.Count);
			for (int i = 0; i < all.Count; i++) result[i] = all[i];
			return result;
		}
	}
}
