// Stand-in for the JSONObject asset (global class JSONObject), written from the game's calls; parsing by System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double n;
	public bool b;

	public JSONObject()
	{
	}

	// Parses JSON text; empty or broken text gives type NULL.
	public JSONObject(string json)
	{
		if (string.IsNullOrWhiteSpace(json)) return;
		try {
			JsonDocumentOptions o = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument doc = JsonDocument.Parse(json, o)) {
				Fill(doc.RootElement);
			}
		} catch (System.Exception) {
			type = Type.NULL; list = null; keys = null;
		}
	}

	private void Fill(JsonElement e)
	{
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>();
			foreach (JsonProperty p in e.EnumerateObject()) { JSONObject c = new JSONObject(); c.Fill(p.Value); keys.Add(p.Name); list.Add(c); }
			break;
		case JsonValueKind.Array:
			type = Type.ARRAY; list = new List<JSONObject>();
			foreach (JsonElement i in e.EnumerateArray()) { JSONObject c = new JSONObject(); c.Fill(i); list.Add(c); }
			break;
		case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
		case JsonValueKind.Number: type = Type.NUMBER; n = e.GetDouble(); break;
		case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
		default: type = Type.NULL; break;
		}
	}

	public static JSONObject CreateStringObject(string val)
	{
		JSONObject o = new JSONObject();
		if (val != null) { o.type = Type.STRING; o.str = val; }
		return o;
	}

	public JSONObject this[string index] { get { return GetField(index); } set { SetField(index, value); } }

	public JSONObject this[int index]
	{
		get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
		set { if (list != null && index >= 0 && index < list.Count) list[index] = value; }
	}

	public int Count { get { return list == null ? 0 : list.Count; } }

	public bool HasField(string name)
	{
		return keys != null && keys.Contains(name);
	}

	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT || keys == null) return null;
		int i = keys.IndexOf(name);
		return i >= 0 ? list[i] : null;
	}

	public void SetField(string name, JSONObject obj)
	{
		int i = keys == null ? -1 : keys.IndexOf(name);
		if (i >= 0) list[i] = obj ?? new JSONObject(); else AddField(name, obj);
	}

	public void AddField(string name, bool val) { JSONObject o = new JSONObject(); o.type = Type.BOOL; o.b = val; AddField(name, o); }
	public void AddField(string name, int val) { AddField(name, (double)val); }
	public void AddField(string name, long val) { AddField(name, (double)val); }
	public void AddField(string name, float val) { AddField(name, (double)val); }
	public void AddField(string name, double val) { JSONObject o = new JSONObject(); o.type = Type.NUMBER; o.n = val; AddField(name, o); }
	public void AddField(string name, string val) { AddField(name, CreateStringObject(val)); }

	public void AddField(string name, JSONObject obj)
	{
		if (type != Type.OBJECT) {
			keys = new List<string>();
			if (type == Type.ARRAY) { for (int i = 0; i < list.Count; i++) keys.Add(i.ToString(CultureInfo.InvariantCulture)); }
			else list = new List<JSONObject>();
			type = Type.OBJECT;
		}
		keys.Add(name);
		list.Add(obj ?? new JSONObject());
	}

	public void Add(JSONObject obj)
	{
		if (type != Type.ARRAY) { type = Type.ARRAY; list = new List<JSONObject>(); keys = null; }
		list.Add(obj ?? new JSONObject());
	}

	private static readonly JsonSerializerOptions EscapeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	/// <summary>
	/// The pretty argument is ignored in this stub, so output is always compact; the JSONObject
	/// asset indents its output when pretty is true.
	/// </summary>
	public string Print(bool pretty = false)
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	private void Print(StringBuilder sb)
	{
		switch (type) {
		case Type.STRING: sb.Append(JsonSerializer.Serialize(str ?? string.Empty, EscapeOptions)); break;
		case Type.NUMBER:
			if (double.IsNaN(n) || double.IsInfinity(n)) sb.Append("null");
			else if (n == System.Math.Floor(n) && System.Math.Abs(n) < 1e15) sb.Append(((long)n).ToString(CultureInfo.InvariantCulture));
			else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
			break;
		case Type.BOOL: sb.Append(b ? "true" : "false"); break;
		case Type.OBJECT:
			sb.Append('{');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0) sb.Append(',');
				sb.Append(JsonSerializer.Serialize(keys[i], EscapeOptions)).Append(':');
				list[i].Print(sb);
			}
			sb.Append('}');
			break;
		case Type.ARRAY:
			sb.Append('[');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0) sb.Append(',');
				list[i].Print(sb);
			}
			sb.Append(']');
			break;
		// BAKED also prints as null in this stub, whereas the JSONObject asset writes a baked
		// object's str as it stands, unquoted.
		default: sb.Append("null"); break;
		}
	}

	public override string ToString()
	{
		return Print();
	}
}
