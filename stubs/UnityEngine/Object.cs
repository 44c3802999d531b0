// Stand-in for UnityEngine.Object (Unity engine): names, fake null after Destroy, Destroy at the end of the frame, Instantiate and the scene-wide finds.
using System;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		internal Object CloneRaw() { Object o = (Object)MemberwiseClone(); o.destroyed = false; return o; }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t) { if (o) Engine.doomed.Add((o, Engine.now + t)); }
		public static void DestroyImmediate(Object o) { Engine.Kill(o); }
		public static void DestroyImmediate(Object o, bool allowDestroyingAssets) { Engine.Kill(o); }

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o as Component)?.go;
			if (!(g is null)) g.transform.root.go.ddol = true;
		}

		// Clones a GameObject with its children and components; references into the copied hierarchy point at the copies.
		public static Object Instantiate(Object o)
		{
			if (o is null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (o is GameObject g) return Engine.Clone(g);
			if (o is Component c) return Engine.Clone(c.go).comps[c.go.comps.IndexOf(c)];
			return o.CloneRaw();
		}
		public static Object Instantiate(Object o, Vector3 position, Quaternion rotation)
		{
			Object r = Instantiate(o);
			Transform t = r is GameObject g ? g.transform : (r as Component)?.transform;
			if (!(t is null)) { t.localPosition = position; t.localRotation = rotation; }
			return r;
		}

		public static Object FindObjectOfType(Type t) { return Engine.Scan(t).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type t) { return Engine.Scan(t).ToArray(); }
		public static Object[] FindSceneObjectsOfType(Type t) { return Engine.Scan(t).ToArray(); }
	}
}
