// Stand-in for SimpleJSON (the old JSONNode/JSONClass/JSONArray/JSONData API), written from the game's calls; parsing by System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual string Value { get { return string.Empty; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public void Add(JSONNode aItem) { Add(string.Empty, aItem); }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public virtual int AsInt
		{
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public virtual float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public virtual double AsDouble
		{
			get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public virtual bool AsBool
		{
			get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); }
			set { Value = value ? "true" : "false"; }
		}
		public JSONArray AsArray { get { return this as JSONArray; } }

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return (d == null) ? null : d.Value; }

		// A missing key (the lazy creator) compares equal to null.
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator) return true;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return "JSONNode"; }

		private static readonly JsonSerializerOptions EscapeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		internal static string Quote(string s) { return JsonSerializer.Serialize(s ?? string.Empty, EscapeOptions); }

		internal static JSONNode FromElement(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				JSONClass c = new JSONClass();
				foreach (JsonProperty p in e.EnumerateObject()) c.Add(p.Name, FromElement(p.Value));
				return c;
			case JsonValueKind.Array:
				JSONArray a = new JSONArray();
				foreach (JsonElement i in e.EnumerateArray()) a.Add(FromElement(i));
				return a;
			case JsonValueKind.String: return new JSONData(e.GetString());
			default: return new JSONData(e.GetRawText()); // numbers, true, false, null keep their text
			}
		}
	}

	public class JSONArray : JSONNode
	{
		private List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazyCreator(this); }
			set { if (aIndex >= 0 && aIndex < m_List.Count) m_List[aIndex] = value; else m_List.Add(value); }
		}
		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this); } set { m_List.Add(value); } }
		public override int Count { get { return m_List.Count; } }
		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
		public override IEnumerable<JSONNode> Childs { get { return m_List; } }
		public IEnumerator<JSONNode> GetEnumerator() { return m_List.GetEnumerator(); }
		/// <summary>
		/// Items are joined here with bare commas; SimpleJSON's own ToString puts spaces inside the
		/// brackets and after each comma.
		/// </summary>
		public override string ToString() { return "[" + string.Join(",", m_List.Select(n => n == null ? "null" : n.ToString())) + "]"; }
	}

	public class JSONClass : JSONNode
	{
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get { JSONNode n; return m_Dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey); }
			set { m_Dict[aKey] = value; }
		}
		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < m_Dict.Count ? m_Dict.ElementAt(aIndex).Value : null; }
			set { if (aIndex >= 0 && aIndex < m_Dict.Count) m_Dict[m_Dict.ElementAt(aIndex).Key] = value; }
		}
		public override int Count { get { return m_Dict.Count; } }
		public override void Add(string aKey, JSONNode aItem)
		{
			m_Dict[string.IsNullOrEmpty(aKey) ? Guid.NewGuid().ToString() : aKey] = aItem;
		}
		public override IEnumerable<JSONNode> Childs { get { return m_Dict.Values; } }
		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { return m_Dict.GetEnumerator(); }
		public override string ToString()
		{
			// Pairs are joined here with bare commas; SimpleJSON's own ToString puts a space after
			// each comma.
			return "{" + string.Join(",", m_Dict.Select(p => Quote(p.Key) + ":" + (p.Value == null ? "null" : p.Value.ToString()))) + "}";
		}
	}

	// A value; the old API keeps every value as text and quotes it in ToString().
	public class JSONData : JSONNode
	{
		private string m_Data;

		public JSONData(string aData) { m_Data = aData; }
		public JSONData(float aData) { AsFloat = aData; }
		public JSONData(double aData) { AsDouble = aData; }
		public JSONData(bool aData) { AsBool = aData; }
		public JSONData(int aData) { AsInt = aData; }

		public override string Value { get { return m_Data; } set { m_Data = value; } }
		public override string ToString() { return Quote(m_Data); }
	}

	// What a missing key or index gives: compares == null; setting a value through it adds it to the parent.
	internal class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		private string m_Key;

		public JSONLazyCreator(JSONNode aNode, string aKey = null) { m_Node = aNode; m_Key = aKey; }

		private void Set(JSONNode aVal)
		{
			if (m_Key == null) m_Node.Add(aVal); else m_Node.Add(m_Key, aVal);
			m_Node = null;
		}

		public override JSONNode this[int aIndex] { get { return new JSONLazyCreator(this); } set { JSONArray a = new JSONArray(); a.Add(value); Set(a); } }
		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { JSONClass c = new JSONClass(); c.Add(aKey, value); Set(c); } }
		/// <summary>
		/// In this stub, only the indexer setters and Add write through to the parent. Setting
		/// Value, AsInt, AsFloat, AsDouble or AsBool on a missing key changes nothing here.
		/// SimpleJSON's lazy creator adds the key with that value, and its As getters add it with a
		/// default.
		/// </summary>
		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey)) { JSONArray a = new JSONArray(); a.Add(aItem); Set(a); }
			else { JSONClass c = new JSONClass(); c.Add(aKey, aItem); Set(c); }
		}
		public override string ToString() { return string.Empty; }
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			JsonDocumentOptions o = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			// JsonDocument throws a JsonException on any text that is not valid JSON, apart from
			// comments and trailing commas; SimpleJSON's own hand-written parser accepts some such
			// text, for example unquoted words as values.
			using (JsonDocument doc = JsonDocument.Parse(aJSON, o)) {
				return JSONNode.FromElement(doc.RootElement);
			}
		}
	}
}
