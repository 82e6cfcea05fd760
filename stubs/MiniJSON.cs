// Stand-in for MiniJSON (small JSON reader): parsing is handed to System.Text.Json.
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Dictionary<string, object>, List<object>, string, long, double, bool or null; null for bad JSON.
		public static object Deserialize(string json)
		{
			try
			{
				using (var d = JsonDocument.Parse(json))
					return Read(d.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					return e.EnumerateObject().GroupBy(p => p.Name).ToDictionary(g => g.Key, g => Read(g.Last().Value));
				case JsonValueKind.Array:
					return e.EnumerateArray().Select(Read).ToList();
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
			}
			return null;
		}
	}
}
