// Stand-in for the JSON parsers of the Prime31 plugins (Json) and MiniJSON, handing on to System.Text.Json.
// Objects become Dictionary<string, object>, arrays List<object>, integers long, other numbers double.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class Json
{
	/// Chooses the plugin's parser on the device; one parser here
	public static bool useSimpleJson;

	/// The value of the JSON text, or null when it is not JSON
	public static object Deserialize(string json)
	{
		try
		{
			using(JsonDocument doc = JsonDocument.Parse(json))
				return ToObject(doc.RootElement);
		}
		catch(JsonException)
		{
			return null;
		}
	}

	static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public static string Serialize(object value)
	{
		return JsonSerializer.Serialize(value, options);
	}

	static object ToObject(JsonElement e)
	{
		switch(e.ValueKind)
		{
		case JsonValueKind.Object:
			Dictionary<string, object> obj = new Dictionary<string, object>();
			foreach(JsonProperty p in e.EnumerateObject())
				obj[p.Name] = ToObject(p.Value);
			return obj;
		case JsonValueKind.Array:
			List<object> list = new List<object>();
			foreach(JsonElement v in e.EnumerateArray())
				list.Add(ToObject(v));
			return list;
		case JsonValueKind.String: return e.GetString();
		case JsonValueKind.Number: long n; return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
		case JsonValueKind.True: return true;
		case JsonValueKind.False: return false;
		default: return null;
		}
	}
}

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return global::Json.Deserialize(json);
		}
	}
}
