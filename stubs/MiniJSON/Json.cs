// Stand-in for MiniJSON (small JSON reader/writer, also shipped inside the Facebook SDK): hands on to
// System.Text.Json and gives objects as Dictionary<string, object>, arrays as List<object>, numbers as long or double.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Null when the text is not JSON.
		public static object Deserialize(string Text)
		{
			if (Text == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument Doc = JsonDocument.Parse(Text))
				{
					return Convert(Doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object Obj)
		{
			return JsonSerializer.Serialize(Obj);
		}

		static object Convert(JsonElement Element)
		{
			switch (Element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> Dict = new Dictionary<string, object>();
					foreach (JsonProperty Property in Element.EnumerateObject())
					{
						Dict[Property.Name] = Convert(Property.Value);
					}
					return Dict;
				case JsonValueKind.Array:
					List<object> List = new List<object>();
					foreach (JsonElement Item in Element.EnumerateArray())
					{
						List.Add(Convert(Item));
					}
					return List;
				case JsonValueKind.Number:
					long Long;
					return Element.TryGetInt64(out Long) ? (object)Long : Element.GetDouble();
				case JsonValueKind.String:
					return Element.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string Text)
		{
			return global::MiniJSON.Json.Deserialize(Text);
		}
	}
}
