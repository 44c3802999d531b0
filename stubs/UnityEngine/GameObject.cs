// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, Find over active scene objects and SendMessage by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Each GameObject creates its own Transform as its first component and passes itself to
	/// Engine.Add; activity checks walk up the parent chain, and adding a component or changing
	/// activity calls Engine.Sync or Engine.SyncTree.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		// self: activeSelf; prefab: root kept out of the scene; ph: a blank placeholder standing for missing content.
		internal bool self = true, prefab, ph, ddol, dying;
		internal int phDepth;
		readonly Transform _t;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") {}
		public GameObject(string name)
		{
			this.name = name;
			_t = new Transform();
			_t.go = this;
			comps.Add(_t);
			Engine.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name) { foreach (Type t in components) AddComponent(t); }

		public Transform transform { get { return _t; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy
		{
			get { for (Transform t = _t; !(t is null); t = t.up) if (!t.go.self) return false; return true; }
		}
		public void SetActive(bool value) { if (self == value) return; self = value; Engine.SyncTree(this); }

		internal bool InScene { get { return !destroyed && !_t.root.go.prefab; } }
		// Active in a scene and not being destroyed: its behaviours get the life cycle.
		internal bool Live
		{
			get
			{
				if (destroyed) return false;
				for (Transform t = _t; ; t = t.up)
				{
					if (!t.go.self || t.go.dying) return false;
					if (t.up is null) return !t.go.prefab;
				}
			}
		}

		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			comps.Add(c);
			Engine.Sync(this);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// On a placeholder a missing component is added blank.
		public Component GetComponent(Type t)
		{
			foreach (Component c in comps) if (t.IsInstanceOfType(c)) return c;
			return ph && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract ? Engine.AddBlank(this, t) : null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }

		void Gather<T>(List<T> r, bool all)
		{
			if (!all && !activeInHierarchy) return;
			r.AddRange(comps.OfType<T>());
			foreach (Transform k in _t.kids.ToArray()) k.go.Gather(r, all);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { List<T> r = new List<T>(); Gather(r, includeInactive); return r.ToArray(); }
		public T GetComponentInChildren<T>()
		{
			T[] a = GetComponentsInChildren<T>();
			// When no child has a T, a placeholder falls back to GetComponent and so gets a blank
			// component, where Unity returns null.
			return a.Length > 0 ? a[0] : ph ? GetComponent<T>() : default(T);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = _t; !(t is null); t = t.up) foreach (Component c in t.go.comps) if (c is T x) return x;
			return default(T);
		}

		// Calls the named method (any access, 0 or 1 argument) on every MonoBehaviour of this active object, now.
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool hit = false;
			if (activeInHierarchy && !destroyed)
				foreach (Component c in comps.ToArray())
					if (c is MonoBehaviour b && !b.destroyed && Engine.Call(b, methodName, value)) hit = true;
			if (!hit && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		public static GameObject Find(string name) { return Engine.Find(name); }
	}
}
