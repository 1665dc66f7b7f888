// Part of the engine stand-in for UnityEngine.Object.Instantiate: a deep copy of a hierarchy (or of a ScriptableObject/asset)
// that copies what Unity serialises; references into the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class ObjectCopier
	{
		const int MaxDepth = 10;

		internal static Object Copy(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (Object.IsNull(parent)) parent = null;
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return CopyAsset(original);

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var components = new List<(Component from, Component to)>();
			GameObject copy = CopyObject(source, null, map, components);
			foreach (var (from, to) in components) CopyFields(from, to, map, 0);

			Transform t = copy.m_Transform, st = source.m_Transform;
			if (position.HasValue)
			{
				if (parent != null) t.SetParentRaw(parent, false);
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (parent == null || worldSpace)
			{
				t.position = st.position;
				t.rotation = st.rotation;
				if (parent != null) t.SetParentRaw(parent, true);
			}
			else
			{
				t.SetParentRaw(parent, false);
			}
			copy.name = source.name + "(Clone)";

			Engine.SyncHierarchy(copy);
			return original is GameObject ? copy : map[original];
		}

		// New objects, transforms and components (fresh instances, so field initialisers run); no message is sent yet.
		static GameObject CopyObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> components)
		{
			Transform st = source.m_Transform;
			Transform t = st is RectTransform sr
				? new RectTransform { m_AnchorMin = sr.m_AnchorMin, m_AnchorMax = sr.m_AnchorMax, m_Pivot = sr.m_Pivot, m_SizeDelta = sr.m_SizeDelta }
				: new Transform();
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			var go = new GameObject(source.name, t) { tag = source.tag, layer = source.layer };
			go.m_ActiveSelf = source.m_ActiveSelf;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			map[source] = go;
			map[st] = t;
			foreach (var c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var nc = (Component)NewInstance(c.GetType());
				nc.m_GameObject = go;
				if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
				go.m_Components.Add(nc);
				map[c] = nc;
				components.Add((c, nc));
			}
			foreach (var child in st.m_Children) CopyObject(child.m_GameObject, t, map, components);
			return go;
		}

		static Object CopyAsset(Object original)
		{
			var copy = (Object)NewInstance(original.GetType());
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance) { [original] = copy };
			CopyFields(original, copy, map, 0);
			copy.name = original.name + "(Clone)";
			if (copy is ScriptableObject so) Engine.WakeAsset(so);
			return copy;
		}

		static object NewInstance(Type type)
		{
			object o;
			try { o = Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { o = RuntimeHelpers.GetUninitializedObject(type); }
			(o as Object)?.EnsureId();
			return o;
		}

		// The engine's own base classes keep their state in fields the copier sets itself.
		static bool IsCoreType(Type t) =>
			t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
			|| t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform);

		// Game types: Unity's rule (public or [SerializeField], not [NonSerialized], of a serialisable type).
		// Engine stand-in types (this assembly): every field not marked [NonSerialized], as their state is Unity's native state.
		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = source.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (IsCoreType(t)) continue;
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType)))
						continue;
					if (TryCopyValue(f.GetValue(source), engine, map, depth, out object value))
						f.SetValue(target, value);
				}
			}
		}

		static bool IsSerializable(Type t)
		{
			if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
			if (t.IsAbstract || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"))) return false;
			return IsMarkedSerializable(t) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
		}

		static bool IsMarkedSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

		static bool IsSerializableElement(Type t) =>
			!t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);

		// False means "not copied": the copy keeps the value its own constructor gave it.
		static bool TryCopyValue(object value, bool engine, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = value;
			// A null string, array, List or [Serializable] class field is passed on as null here.
			// Unity's serializer instead gives the clone an empty string, an empty array or List,
			// or a default-constructed instance.
			if (value == null) return true;
			if (value is Object o)
			{
				if (map.TryGetValue(o, out var mapped)) result = mapped;
				return true;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType) return true;
			if (value is Delegate d)
			{
				if (!engine) return false;
				result = RemapDelegate(d, map);
				return true;
			}
			if (depth >= MaxDepth) return false;
			if (value is Array array)
			{
				if (array.Rank != 1) return false;
				var copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					if (TryCopyValue(array.GetValue(i), engine, map, depth + 1, out object e)) copy.SetValue(e, i);
				result = copy;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				Type elementType = t.GetGenericArguments()[0];
				foreach (var item in (IList)value)
					list.Add(TryCopyValue(item, engine, map, depth + 1, out object e) ? e : Default(elementType));
				result = list;
				return true;
			}
			if (engine && value is IDictionary dictionary && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry entry in dictionary)
					if (TryCopyValue(entry.Value, engine, map, depth + 1, out object e)) copy[entry.Key] = e;
				result = copy;
				return true;
			}
			bool system = t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"));
			if (!system && (IsMarkedSerializable(t) || engine && t.Assembly == typeof(Object).Assembly))
			{
				// The copy takes the value's runtime type, so a subclass instance held in a field
				// of its base type stays a subclass in the clone. Unity's default serializer
				// writes such a field by its declared type, which drops the subclass and its extra
				// fields.
				object copy = NewInstance(t);
				CopyFields(value, copy, map, depth + 1);
				result = copy;
				return true;
			}
			return false;
		}

		static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

		// Unity's serializer never leaves a serialised string, array, List or [Serializable] class of a game type null:
		// a new component or asset starts with empty ones.
		internal static void FillSerializedDefaults(object target, int depth = 0)
		{
			if (depth >= MaxDepth) return;
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				if (IsCoreType(t) || t.Assembly == typeof(Object).Assembly) continue;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))
						|| !IsSerializable(f.FieldType) || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType) continue;
					Type ft = f.FieldType;
					object current = f.GetValue(target);
					if (current != null)
					{
						if (ft.IsClass && ft != typeof(string) && !ft.IsArray && !ft.IsGenericType)
							FillSerializedDefaults(current, depth + 1);
						continue;
					}
					object value;
					if (ft == typeof(string)) value = "";
					else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
					else
					{
						value = NewInstance(ft);
						FillSerializedDefaults(value, depth + 1);
					}
					f.SetValue(target, value);
				}
			}
		}

		// A listener bound to an object of the copied hierarchy is bound to its copy.
		static Delegate RemapDelegate(Delegate d, Dictionary<Object, Object> map)
		{
			Delegate result = null;
			foreach (var part in d.GetInvocationList())
			{
				Delegate p = part;
				if (part.Target is Object target && map.TryGetValue(target, out var mapped))
					p = Delegate.CreateDelegate(part.GetType(), mapped, part.Method, false) ?? part;
				result = Delegate.Combine(result, p);
			}
			return result;
		}
	}
}
