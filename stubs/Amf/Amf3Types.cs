// Stand-in for the AMF library's value types (Amf3Object, Amf3Array) and its path resolver, written from the game's calls.
using System.Collections;
using System.Collections.Generic;

namespace Amf
{
	// An AMF3 object: anonymous or typed (ClassName), with its sealed and dynamic members in Properties.
	public class Amf3Object
	{
		public string ClassName = string.Empty;
		public Dictionary<string, object> Properties = new Dictionary<string, object>();

		// A missing key gives null.
		public object this[string key]
		{
			get { object v; return key != null && Properties.TryGetValue(key, out v) ? v : null; }
			set { Properties[key] = value; }
		}
	}

	// An AMF3 array: the dense part and the associative (string-keyed) part.
	public class Amf3Array
	{
		public List<object> DenseArray = new List<object>();
		public Dictionary<string, object> AssociativeArray = new Dictionary<string, object>();
	}

	public static class Resolver
	{
		// Walks objects, associative keys, dictionaries and dense indexes given as numeric strings; null when a step is missing.
		public static object Resolve(object root, params string[] path)
		{
			object cur = root;
			if (path == null) return cur;
			foreach (string key in path) {
				if (cur == null || key == null) return null;
				int i;
				bool isIndex = int.TryParse(key, out i) && i >= 0;
				if (cur is Amf3Object) {
					cur = ((Amf3Object)cur)[key];
				} else if (cur is Amf3Array) {
					Amf3Array a = (Amf3Array)cur;
					object v;
					if (a.AssociativeArray.TryGetValue(key, out v)) cur = v;
					else cur = isIndex && i < a.DenseArray.Count ? a.DenseArray[i] : null;
				} else if (cur is IDictionary) {
					IDictionary d = (IDictionary)cur;
					cur = d.Contains(key) ? d[key] : null;
				} else if (cur is IList) {
					IList l = (IList)cur;
					cur = isIndex && i < l.Count ? l[i] : null;
				} else {
					return null;
				}
			}
			return cur;
		}
	}
}
