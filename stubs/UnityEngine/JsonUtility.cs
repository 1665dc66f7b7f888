// Stand-in for UnityEngine.JsonUtility (engine): Unity's field rules by reflection, the text through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		// Unity stops following nested serializable classes at this depth.
		const int MaxDepth = 10;

		// Engine value types written as all their instance fields.
		static readonly HashSet<string> engineStructs = new HashSet<string>
			{ "Vector2", "Vector3", "Vector4", "Vector2Int", "Vector3Int", "Quaternion", "Color", "Color32", "Rect", "Bounds", "LayerMask", "Matrix4x4" };

		static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var stream = new MemoryStream();
			var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			using (var w = new Utf8JsonWriter(stream, options))
				WriteFields(w, obj, obj.GetType(), 0);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			if (string.IsNullOrEmpty(json)) return;
			ReadFields(Parse(json), objectToOverwrite, objectToOverwrite.GetType());
		}

		// ---- which fields and types

		static bool IsEngineStruct(Type t) => t.IsValueType && t.Namespace == "UnityEngine" && engineStructs.Contains(t.Name);

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

		static bool CanSerialize(Type t, bool inCollection = false)
		{
			if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (t == typeof(string) || t.IsEnum) return true;
			if (typeof(Object).IsAssignableFrom(t) || IsEngineStruct(t)) return true;
			if (t.IsArray) return !inCollection && t.GetArrayRank() == 1 && CanSerialize(t.GetElementType(), true);
			if (IsList(t)) return !inCollection && CanSerialize(t.GetGenericArguments()[0], true);
			if (t.IsAbstract || t.IsInterface || t.IsPointer || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Assembly == typeof(object).Assembly) return false;   // Dictionary, Nullable, decimal... as Unity
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		// Base class fields first; the engine's own Object/Component/MonoBehaviour/ScriptableObject fields are not the script's.
		static FieldInfo[] Fields(Type type) => fieldCache.GetOrAdd(type, t =>
		{
			var all = IsEngineStruct(t);
			var chain = new List<Type>();
			for (var c = t; c != null && c != typeof(object) && c != typeof(ValueType) && !IsEngineBase(c); c = c.BaseType)
				chain.Insert(0, c);
			return chain
				.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => all || (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
					&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && CanSerialize(f.FieldType)))
				.ToArray();
		});

		static bool IsEngineBase(Type c) =>
			c.Assembly == typeof(JsonUtility).Assembly && c.Namespace != null && c.Namespace.StartsWith("UnityEngine") && typeof(Object).IsAssignableFrom(c);

		// ---- writing

		// A null serializable class is written as a new default one, as Unity does.
		static void WriteFields(Utf8JsonWriter w, object obj, Type type, int depth)
		{
			w.WriteStartObject();
			if (depth <= MaxDepth)
			{
				obj ??= Create(type);
				foreach (var f in Fields(type))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.FieldType, f.GetValue(obj), depth);
				}
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t == typeof(float)) WriteReal(w, (float)v);
			else if (t == typeof(double)) WriteReal(w, (double)v);
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t == typeof(char)) w.WriteNumberValue((char)v);
			else if (t.IsPrimitive || t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v, Inv));
			else if (typeof(Object).IsAssignableFrom(t))
			{
				var o = v as Object;
				w.WriteStartObject();
				// The reference is written under m_FileID, while Unity's JsonUtility writes it as
				// instanceID; the reader below accepts either key.
				w.WriteNumber("m_FileID", o != null ? o.GetInstanceID() : 0);
				w.WriteEndObject();
			}
			else if (t.IsArray || IsList(t))
			{
				w.WriteStartArray();
				if (v != null)
					foreach (var item in (IEnumerable)v)
						WriteValue(w, ElementType(t), item, depth);
				w.WriteEndArray();
			}
			else WriteFields(w, v, t, depth + 1);
		}

		static void WriteReal(Utf8JsonWriter w, double d)
		{
			if (double.IsFinite(d)) w.WriteNumberValue(d);
			else w.WriteStringValue(d.ToString(Inv));
		}

		static void WriteReal(Utf8JsonWriter w, float f)
		{
			if (float.IsFinite(f)) w.WriteNumberValue(f);
			else w.WriteStringValue(f.ToString(Inv));
		}

		// ---- reading

		static JsonObject Parse(string json)
		{
			JsonNode node;
			try
			{
				node = JsonNode.Parse(json, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			return node as JsonObject ?? throw new ArgumentException("JSON must represent an object type.");
		}

		static object Create(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
		}

		// Fields missing from the JSON keep their current value; a value of the wrong kind is ignored.
		static void ReadFields(JsonObject node, object target, Type type)
		{
			foreach (var f in Fields(type))
			{
				if (!TryGet(node, f, out var value)) continue;
				f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target)));
			}
		}

		static bool TryGet(JsonObject node, FieldInfo f, out JsonNode value)
		{
			if (node.TryGetPropertyValue(f.Name, out value)) return true;
			foreach (var old in f.GetCustomAttributes<FormerlySerializedAsAttribute>(false))
				if (node.TryGetPropertyValue(old.oldName, out value)) return true;
			return false;
		}

		static object ReadValue(JsonNode n, Type t, object current)
		{
			if (n == null) return current;
			var kind = n.GetValueKind();
			if (t == typeof(string))
				return kind == JsonValueKind.String ? n.GetValue<string>() : current;
			if (t == typeof(bool))
				return kind == JsonValueKind.True || kind == JsonValueKind.False ? kind == JsonValueKind.True
					: kind == JsonValueKind.Number ? double.Parse(n.ToJsonString(), Inv) != 0 : current;
			if (t.IsPrimitive || t.IsEnum)
			{
				var text = kind == JsonValueKind.Number ? n.ToJsonString() : kind == JsonValueKind.String ? n.GetValue<string>() : null;
				if (text == null) return current;
				try
				{
					if (t == typeof(float)) return float.Parse(text, NumberStyles.Float, Inv);
					if (t == typeof(double)) return double.Parse(text, NumberStyles.Float, Inv);
					if (t == typeof(ulong)) return ulong.TryParse(text, NumberStyles.Integer, Inv, out var u) ? u : (ulong)double.Parse(text, Inv);
					var l = long.TryParse(text, NumberStyles.Integer, Inv, out var x) ? x : (long)double.Parse(text, NumberStyles.Float, Inv);
					if (t.IsEnum) return Enum.ToObject(t, l);
					if (t == typeof(char)) return (char)l;
					return Convert.ChangeType(l, t, Inv);
				}
				catch (Exception e) when (e is FormatException || e is OverflowException)
				{
					return current;
				}
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (!(n is JsonObject o)) return current;
				var idNode = o["m_FileID"] ?? o["instanceID"];
				var id = idNode != null && idNode.GetValueKind() == JsonValueKind.Number ? (int)double.Parse(idNode.ToJsonString(), Inv) : 0;
				var found = id == 0 ? null : Object.FindObjectFromInstanceID(id);
				return found != null && t.IsInstanceOfType(found) ? found : null;
			}
			if (t.IsArray || IsList(t))
			{
				if (!(n is JsonArray a)) return current;
				var et = ElementType(t);
				var blank = et.IsValueType ? Activator.CreateInstance(et) : null;
				var items = a.Select(item => ReadValue(item, et, blank)).ToList();
				if (t.IsArray)
				{
					var array = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
					return array;
				}
				var list = (IList)Activator.CreateInstance(t);
				foreach (var item in items) list.Add(item);
				return list;
			}
			if (!(n is JsonObject obj)) return current;
			var target = current ?? Create(t);
			ReadFields(obj, target, t);
			return target;
		}
	}
}
