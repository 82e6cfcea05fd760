// Stand-in for the Bmob cloud table service (a server that can't be had here): a small working replacement
// keeping each table as a JSON array of rows in <folder>/<Table>.json, answering as Bmob's REST does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace engine.utils.bmob.utils
{
	public static class BmobUtils
	{
		public static string folder = Environment.GetEnvironmentVariable("GAME_BMOB") ?? "bmob";

		static string File_(string table) => Path.Combine(folder, table + ".json");
		static JsonArray Load(string table) => File.Exists(File_(table)) ? JsonNode.Parse(File.ReadAllText(File_(table))).AsArray() : new JsonArray();

		static void Save(string table, JsonArray rows)
		{
			Directory.CreateDirectory(folder);
			File.WriteAllText(File_(table), rows.ToJsonString());
		}

		static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		static string Results(IEnumerable<JsonNode> rows) => new JsonObject { ["results"] = new JsonArray(rows.ToArray()) }.ToJsonString();

		// Calls back once, after half a second of frames (the network's round trip): (answer, null) or (null, error).
		static IEnumerator Answer(Func<string> work, Action<string, string> cb)
		{
			for (int i = 0; i < 25; i++)
				yield return null;
			string text = null, err = null;
			try
			{
				text = work();
			}
			catch (Exception e)
			{
				err = e.Message;
			}
			cb(text, err);
		}

		static bool Same(JsonNode a, JsonNode b) => a?.ToJsonString() == b?.ToJsonString();
		static double Num(JsonNode n) => n is JsonValue v && v.TryGetValue(out double d) ? d : double.NaN;

		static int Compare(JsonNode a, JsonNode b)
		{
			double x = Num(a), y = Num(b);
			return double.IsNaN(x) || double.IsNaN(y) ? string.CompareOrdinal(a?.ToString(), b?.ToString()) : x.CompareTo(y);
		}

		// select <fields> from <table> [where <field>='<value>'], each ? filled in turn from the comma list values.
		public static IEnumerator Sql(string bql, string values, Action<string, string> cb) => Answer(() =>
		{
			var vals = (values ?? "").Split(',');
			int i = 0;
			bql = Regex.Replace(bql, @"\?", _ => i < vals.Length ? vals[i++].Trim() : "");
			var m = Regex.Match(bql, @"^\s*select\s+(.+?)\s+from\s+(\w+)(?:\s+where\s+(\w+)\s*=\s*('?)(.*?)\4)?\s*$", RegexOptions.IgnoreCase);
			if (!m.Success)
				throw new ArgumentException("unsupported bql: " + bql);
			var fields = m.Groups[1].Value.Split(',').Select(f => f.Trim()).ToArray();
			var rows = Load(m.Groups[2].Value).Select(r => r.AsObject())
				.Where(r => !m.Groups[3].Success || r[m.Groups[3].Value]?.ToString() == m.Groups[5].Value);
			return Results(rows.Select(r => fields[0] == "*" ? r.DeepClone()
				: new JsonObject(fields.Where(r.ContainsKey).Select(f => new KeyValuePair<string, JsonNode>(f, r[f]?.DeepClone())))));
		}, cb);

		// where: {"field": value} or {"field": {"$gt": n, "$lt": n}}; query: order=a,-b&count=n.
		public static IEnumerator Find(string table, string whereJson, string query, Action<string, string> cb) => Answer(() =>
		{
			var where = string.IsNullOrEmpty(whereJson) ? new JsonObject() : JsonNode.Parse(whereJson).AsObject();
			var rows = Load(table).Select(r => r.AsObject()).Where(r => where.All(w =>
				w.Value is JsonObject c ? c.All(op => op.Key == "$gt" ? Compare(r[w.Key], op.Value) > 0
					: op.Key == "$lt" ? Compare(r[w.Key], op.Value) < 0 : throw new ArgumentException("unsupported " + op.Key))
				: Same(r[w.Key], w.Value))).ToList();
			int count = int.MaxValue;
			foreach (var kv in (query ?? "").Split('&').Select(s => s.Split('=')))
			{
				if (kv[0] == "count")
					count = int.Parse(kv[1]);
				else if (kv[0] == "order")
				{
					// Stable sort, last key first, gives the comma list's priority.
					foreach (var k in kv[1].Split(',').Reverse())
					{
						string f = k.TrimStart('-');
						int s = k.StartsWith("-") ? -1 : 1;
						rows = rows.OrderBy(r => r, Comparer<JsonObject>.Create((a, b) => s * Compare(a[f], b[f]))).ToList();
					}
				}
			}
			return Results(rows.Take(count).Select(r => r.DeepClone()));
		}, cb);

		// Gives the row its objectId and createdAt; answers {"objectId":..,"createdAt":..}.
		public static IEnumerator Insert(string table, string json, Action<string, string> cb) => Answer(() =>
		{
			var rows = Load(table);
			var row = JsonNode.Parse(json).AsObject();
			string id;
			int n = rows.Count;
			do
				id = "r" + (++n).ToString("D9");
			while (rows.Any(r => r["objectId"]?.ToString() == id));
			string at = Now();
			row["objectId"] = id;
			row["createdAt"] = at;
			row["updatedAt"] = at;
			rows.Add(row);
			Save(table, rows);
			return new JsonObject { ["objectId"] = id, ["createdAt"] = at }.ToJsonString();
		}, cb);

		// Sets the given fields of the row; answers {"updatedAt":..}.
		public static IEnumerator Update(string table, string objectId, string json, Action<string, string> cb) => Answer(() =>
		{
			var rows = Load(table);
			var row = rows.Select(r => r.AsObject()).FirstOrDefault(r => r["objectId"]?.ToString() == objectId)
				?? throw new ArgumentException("object not found: " + objectId);
			foreach (var kv in JsonNode.Parse(json).AsObject().ToList())
				row[kv.Key] = kv.Value?.DeepClone();
			string at = Now();
			row["updatedAt"] = at;
			Save(table, rows);
			return new JsonObject { ["updatedAt"] = at }.ToJsonString();
		}, cb);
	}
}
