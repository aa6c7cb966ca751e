// Stand-in for LitJSON's JsonData: a JSON value tree, handing on to System.Text.Json.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace LitJson
{
	public class JsonData
	{
		// Exactly one is set once the value has a type; none while it is still empty (written as null).
		object _value; // bool, int, double or string
		OrderedDictionary<string, JsonData> _object;
		List<JsonData> _array;

		public JsonData()
		{
		}

		internal JsonData(object value)
		{
			_value = value;
		}

		internal static JsonData NewObject() => new JsonData { _object = new OrderedDictionary<string, JsonData>() };
		internal static JsonData NewArray() => new JsonData { _array = new List<JsonData>() };

		bool IsEmpty => _value == null && _object == null && _array == null;
		public bool IsObject => _object != null;
		public int Count => _object?.Count ?? _array?.Count ?? throw new InvalidOperationException("JsonData is not an object or array");

		// An empty JsonData becomes an object when a key is used, an array when Add is called.
		OrderedDictionary<string, JsonData> Object => IsEmpty ? _object = new OrderedDictionary<string, JsonData>() : _object ?? throw new InvalidOperationException("JsonData is not an object");
		List<JsonData> Array => IsEmpty ? _array = new List<JsonData>() : _array ?? throw new InvalidOperationException("JsonData is not an array");

		public JsonData this[string key]
		{
			get { return Object[key]; }
			set { Object[key] = value; }
		}

		public JsonData this[int index]
		{
			get { return Array[index]; }
			set { Array[index] = value; }
		}

		public void Add(JsonData value)
		{
			Array.Add(value);
		}

		public static implicit operator JsonData(bool value) => new JsonData(value);
		public static implicit operator JsonData(double value) => new JsonData(value); // floats arrive here too
		public static explicit operator bool(JsonData data) => data?._value is bool b ? b : throw new InvalidCastException("JsonData is not a bool");

		// Scalars give their own text (what float.Parse reads back), containers their JSON.
		public override string ToString() => _value?.ToString() ?? ToJson();

		public string ToJson()
		{
			ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(buffer))
				Write(writer, this);
			return Encoding.UTF8.GetString(buffer.WrittenSpan);
		}

		static void Write(Utf8JsonWriter writer, JsonData data)
		{
			if (data?._object != null)
			{
				writer.WriteStartObject();
				foreach (KeyValuePair<string, JsonData> property in data._object)
				{
					writer.WritePropertyName(property.Key);
					Write(writer, property.Value);
				}
				writer.WriteEndObject();
			}
			else if (data?._array != null)
			{
				writer.WriteStartArray();
				foreach (JsonData item in data._array)
					Write(writer, item);
				writer.WriteEndArray();
			}
			else
			{
				switch (data?._value)
				{
					case bool b: writer.WriteBooleanValue(b); break;
					case int i: writer.WriteNumberValue(i); break;
					case double d: writer.WriteNumberValue(d); break;
					case string s: writer.WriteStringValue(s); break;
					default: writer.WriteNullValue(); break;
				}
			}
		}
	}
}
