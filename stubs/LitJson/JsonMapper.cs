// Stand-in for LitJSON's JsonMapper: parses JSON text into a JsonData tree, handing on to System.Text.Json.
using System.Text.Json;

namespace LitJson
{
	public static class JsonMapper
	{
		public static JsonData ToObject(string json)
		{
			using (JsonDocument document = JsonDocument.Parse(json))
				return FromElement(document.RootElement);
		}

		// Whole numbers that fit become int, all others double; JSON null becomes a null reference.
		static JsonData FromElement(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JsonData obj = JsonData.NewObject();
					foreach (JsonProperty property in element.EnumerateObject())
						obj[property.Name] = FromElement(property.Value);
					return obj;
				case JsonValueKind.Array:
					JsonData array = JsonData.NewArray();
					foreach (JsonElement item in element.EnumerateArray())
						array.Add(FromElement(item));
					return array;
				case JsonValueKind.String: return new JsonData(element.GetString());
				case JsonValueKind.Number: return new JsonData(element.TryGetInt32(out int i) ? i : (object)element.GetDouble());
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
