// Stand-in for JSONObject (Defective Studios' JSONObject asset): a JSON tree parsed and printed through System.Text.Json.
// An object node has list (values) and keys (names) side by side; an array node has list only; other nodes have neither.
// maxDepth, storeExcessLevels and strict are accepted and ignored: the whole text is always parsed.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

public class JSONObject
{
	enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	string str;
	public long i;
	bool b;
	// A number as parsed, so it prints back with its own text.
	JsonElement number;

	public bool IsNumber => type == Type.NUMBER;

	public JSONObject() { }

	public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		if (string.IsNullOrEmpty(str))
			return;
		try
		{
			using (var doc = JsonDocument.Parse(str))
				Read(doc.RootElement);
		}
		catch (JsonException e)
		{
			Debug.LogWarning("JSONObject: improper JSON formatting: " + e.Message);
			type = Type.NULL;
		}
	}

	void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				list = new List<JSONObject>();
				keys = new List<string>();
				foreach (var p in e.EnumerateObject())
				{
					var child = new JSONObject();
					child.Read(p.Value);
					keys.Add(p.Name);
					list.Add(child);
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				list = new List<JSONObject>();
				foreach (var item in e.EnumerateArray())
				{
					var child = new JSONObject();
					child.Read(item);
					list.Add(child);
				}
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = e.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				number = e.Clone();
				if (e.TryGetInt64(out var l))
					i = l;
				else
					i = (long)e.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				b = e.GetBoolean();
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	public override string ToString()
	{
		return ToString(false);
	}

	public string ToString(bool pretty)
	{
		var options = new JsonWriterOptions { Indented = pretty, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		using (var stream = new MemoryStream())
		{
			using (var writer = new Utf8JsonWriter(stream, options))
				Write(writer);
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	void Write(Utf8JsonWriter w)
	{
		switch (type)
		{
			case Type.OBJECT:
				w.WriteStartObject();
				for (int n = 0; n < list.Count; n++)
				{
					w.WritePropertyName(keys != null && n < keys.Count ? keys[n] : "");
					list[n].Write(w);
				}
				w.WriteEndObject();
				break;
			case Type.ARRAY:
				w.WriteStartArray();
				foreach (var item in list)
					item.Write(w);
				w.WriteEndArray();
				break;
			case Type.STRING:
				w.WriteStringValue(str);
				break;
			case Type.NUMBER:
				number.WriteTo(w);
				break;
			case Type.BOOL:
				w.WriteBooleanValue(b);
				break;
			default:
				w.WriteNullValue();
				break;
		}
	}
}
