// Stand-in for Unity's player loop (Unity engine): the scene table, scene building with blank placeholders, the frame loop,
// coroutines, invokes, deferred destroys and cloning. Driven by the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		const double Eps = 1e-4;
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static List<GameObject> all = new List<GameObject>();
		internal static List<GameObject> collect;
		internal static List<Coroutine> running = new List<Coroutine>();
		internal static List<(MonoBehaviour b, string m, double t)> invokes = new List<(MonoBehaviour, string, double)>();
		internal static List<(Object o, double t)> doomed = new List<(Object, double)>();
		internal static int hold, frame;
		internal static double now;
		internal static string pendingLoad, scene;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Live scene objects, active or not, in creation order (prefabs left out).
		public static IEnumerable<GameObject> Objects { get { return all.Where(g => g.InScene).ToArray(); } }

		// An object kept out of the scene: no life cycle, not found by Find; Instantiate copies it into the scene.
		public static GameObject Prefab(string name) { GameObject g = new GameObject(name); g.prefab = true; return g; }

		public static void Reset()
		{
			foreach (GameObject g in all) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
			all.Clear(); running.Clear(); invokes.Clear(); doomed.Clear();
			collect = null; hold = frame = 0; now = 0; pendingLoad = scene = null;
			Time.time = Time.deltaTime = 0; Time.frameCount = 0;
		}

		// Destroys every scene object not kept by DontDestroyOnLoad and builds the named scene: the builder runs without
		// life cycle, still-null serialized fields get blank placeholders, then Awake/OnEnable run in creation order.
		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Level '" + name + "' is not in the scene table"); return; }
			foreach (GameObject g in all.ToArray()) if (g.InScene && g.transform.up is null && !g.ddol) Kill(g);
			all.RemoveAll(g => !g.InScene);
			scene = name;
			List<GameObject> prev = collect;
			collect = new List<GameObject>();
			hold++;
			try { build(); Fill(collect); }
			catch (Exception e) { Fail(e); }
			finally { hold--; collect = prev; }
			foreach (GameObject g in all.ToArray()) if (g.InScene) Sync(g);
		}

		// One frame: Start, Update, coroutines, invokes, end-of-frame coroutines, destroys, a pending LoadLevel.
		public static void Frame(float dt = 1f / 30f)
		{
			// Game time advances by the given fixed step, not by real elapsed time as in Unity, so
			// Time.deltaTime is the same on every frame.
			frame++; now += dt;
			Time.time = (float)now; Time.deltaTime = dt; Time.frameCount = frame;
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject g in all.ToArray()) foreach (Component c in g.comps) if (c is MonoBehaviour b && b.live) live.Add(b);
			foreach (MonoBehaviour b in live) if (b.live && !b.started) { b.started = true; Call(b, "Start", null); }
			// Only Start and Update are called each frame. Unlike Unity, FixedUpdate and
			// LateUpdate are never called.
			foreach (MonoBehaviour b in live) if (b.live && b.started) Call(b, "Update", null);
			Resume(false);
			foreach (var i in invokes.ToArray()) if (i.t <= now + Eps && invokes.Remove(i) && !i.b.destroyed) Call(i.b, i.m, null);
			Resume(true);
			for (;;)
			{
				var due = doomed.Where(d => d.t <= now + Eps).ToArray();
				if (due.Length == 0) break;
				doomed.RemoveAll(d => d.t <= now + Eps);
				foreach (var d in due) Kill(d.o);
			}
			if (pendingLoad != null) { string n = pendingLoad; pendingLoad = null; LoadScene(n); }
		}

		// Frames for that much game time; before each frame, requests in flight get a moment of real time to finish.
		public static void Run(float seconds)
		{
			for (double end = now + seconds - Eps; now < end; ) { Net(200); Frame(); }
		}

		// Frames until no WWW is pending (bounded to 20 s of real time), then a few more.
		public static void Settle()
		{
			Stopwatch sw = Stopwatch.StartNew();
			for (int calm = 0; calm < 3 && sw.ElapsedMilliseconds < 20000; )
			{
				bool busy = WWW.pending > 0;
				Net(100);
				Frame();
				calm = busy || WWW.pending > 0 ? 0 : calm + 1;
			}
		}

		static void Net(int ms)
		{
			Stopwatch w = Stopwatch.StartNew();
			while (WWW.pending > 0 && w.ElapsedMilliseconds < ms) Thread.Sleep(1);
		}

		internal static void Add(GameObject g) { all.Add(g); collect?.Add(g); }

		internal static void Fail(Exception e) { Debug.LogError(e.ToString()); }

		static MethodInfo Method(Type type, string name)
		{
			MethodInfo r;
			if (methods.TryGetValue((type, name), out r)) return r;
			for (Type t = type; r == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				r = t.GetMethods(Fields).Where(m => m.Name == name && m.GetParameters().Length <= 1)
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			return methods[(type, name)] = r;
		}

		// Calls a method by name (0 or 1 argument); an IEnumerator result is started as a coroutine. False when there is none.
		internal static bool Call(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m = Method(b.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] p = m.GetParameters();
			object r = null;
			try
			{
				object[] a = p.Length == 0 ? null : new[] { arg ?? (p[0].ParameterType.IsValueType ? Activator.CreateInstance(p[0].ParameterType) : null) };
				r = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, a, null);
			}
			catch (Exception e) { Fail(e); }
			if (r is IEnumerator it) b.StartCoroutine(it);
			return true;
		}

		// Brings the behaviours of one object in line with its state: Awake once when live, OnEnable/OnDisable on change.
		internal static void Sync(GameObject g)
		{
			if (hold > 0 || g.destroyed) return;
			foreach (Component c in g.comps.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b is null || b.destroyed) continue;
				bool act = g.Live;
				if (act && !b.awoken) { b.awoken = true; Call(b, "Awake", null); act = g.Live; }
				bool on = act && b.enabled && !b.destroyed;
				if (on != b.live) { b.live = on; Call(b, on ? "OnEnable" : "OnDisable", null); }
				if (!act) Stop(b);
			}
		}

		internal static void SyncTree(GameObject g)
		{
			if (hold > 0) return;
			Sync(g);
			foreach (Transform k in g.transform.kids.ToArray()) SyncTree(k.go);
		}

		internal static Coroutine Start(MonoBehaviour b, IEnumerator e)
		{
			Coroutine c = new Coroutine { b = b, e = e };
			if (e == null || b.go is null || !b.go.Live)
			{
				if (e != null) Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				c.done = true;
				return c;
			}
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour b) { foreach (Coroutine c in running) if (ReferenceEquals(c.b, b)) c.done = true; }

		static void Step(Coroutine c)
		{
			try
			{
				if (!c.e.MoveNext()) { c.done = true; return; }
				object w = c.e.Current;
				c.wait = w is IEnumerator ie ? Start(c.b, ie) : w;
				c.frame = frame; c.t0 = now;
			}
			catch (Exception e) { c.done = true; Fail(e); }
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) continue;
				if (c.b.destroyed || !c.b.go.Live) { c.done = true; continue; }
				object w = c.wait;
				bool ready = w is WaitForEndOfFrame ? endOfFrame
					: endOfFrame ? false
					: w is WaitForSeconds s ? frame > c.frame && now >= c.t0 + s.seconds - Eps
					: w is Coroutine n ? n.done
					: w is WWW x ? x.isDone
					: frame > c.frame;
				if (ready) Step(c);
			}
			running.RemoveAll(c => c.done);
		}

		internal static void Kill(Object o)
		{
			// Destroying a Transform is silently ignored here, whereas Unity logs an error and
			// asks for the GameObject to be destroyed instead.
			if (o is null || o.destroyed || o is Transform) return;
			if (o is GameObject g)
			{
				g.dying = true;
				SyncTree(g);
				Drop(g);
				g.transform.up?.kids.Remove(g.transform);
			}
			else if (o is Component c) { End(c); c.go?.comps.Remove(c); }
			else o.destroyed = true;
		}

		static void Drop(GameObject g)
		{
			foreach (Component c in g.comps.ToArray()) End(c);
			foreach (Transform k in g.transform.kids.ToArray()) Drop(k.go);
			g.destroyed = true;
			all.Remove(g);
		}

		static void End(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (b.live) { b.live = false; Call(b, "OnDisable", null); }
				if (b.awoken) Call(b, "OnDestroy", null);
				Stop(b);
				invokes.RemoveAll(i => ReferenceEquals(i.b, b));
			}
			c.destroyed = true;
		}

		internal static IEnumerable<Object> Scan(Type t)
		{
			foreach (GameObject g in all.ToArray())
				if (g.InScene && g.activeInHierarchy)
				{
					if (t.IsInstanceOfType(g)) yield return g;
					foreach (Component c in g.comps.ToArray()) if (t.IsInstanceOfType(c)) yield return c;
				}
		}

		// By name, or by a path a/b/c ("/a/b" from a root), over active scene objects.
		internal static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool abs = name[0] == '/';
			string[] p = name.Trim('/').Split('/');
			foreach (GameObject g in all)
			{
				if (!g.InScene || !g.activeInHierarchy) continue;
				Transform t = g.transform;
				int i = p.Length - 1;
				for (; i >= 0 && !(t is null) && t.go.name == p[i]; i--) t = t.up;
				if (i < 0 && (!abs || t is null)) return g;
			}
			return null;
		}

		// Blank placeholders for the still-null serialized fields of the components on these objects (the list may grow).
		static void Fill(List<GameObject> list)
		{
			for (int i = 0; i < list.Count; i++)
				if (list[i].phDepth < 3) foreach (Component c in list[i].comps.ToArray()) Fill(c);
		}

		static bool Base(Type t) { return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object); }

		static bool Has(FieldInfo f, string n) { return f.CustomAttributes.Any(a => a.AttributeType.FullName == "UnityEngine." + n); }

		static void Fill(Component c)
		{
			if (c.filled || c is Transform) return;
			c.filled = true;
			for (Type t = c.GetType(); !Base(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || Has(f, "SerializeField")) || Has(f, "HideInInspector") || f.GetValue(c) != null) continue;
					object v = Blank(f.FieldType, f.Name, c.go);
					if (v != null) f.SetValue(c, v);
				}
		}

		static object Blank(Type ft, string n, GameObject owner)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
			// Unity leaves an unassigned object reference null, but here a GameObject, component
			// or asset field gets a new blank one. Abstract types still stay null, and Fill stops
			// nesting placeholders after three levels.
			if (!typeof(Object).IsAssignableFrom(ft) || ft.IsAbstract) return null;
			if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft))
			{
				Object a;
				try { a = (Object)Activator.CreateInstance(ft, true); }
				catch { a = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ft); }
				a.name = n;
				return a;
			}
			string l = n.ToLowerInvariant();
			GameObject g = l.EndsWith("_pf") || l.Contains("prefab") ? Prefab(n) : new GameObject(n);
			g.ph = true;
			g.phDepth = owner.phDepth + 1;
			if (!g.prefab) g.transform.SetParent(owner.transform);
			return ft == typeof(GameObject) ? g : ft == typeof(Transform) ? g.transform : g.AddComponent(ft);
		}

		// A component added blank to a placeholder object, with placeholders for its own fields, then its life cycle.
		internal static Component AddBlank(GameObject g, Type t)
		{
			List<GameObject> prev = collect;
			collect = new List<GameObject>();
			hold++;
			Component c;
			try
			{
				c = g.AddComponent(t);
				if (g.phDepth < 3) Fill(c);
				Fill(collect);
			}
			finally { hold--; collect = prev; }
			SyncTree(g);
			return c;
		}

		internal static GameObject Clone(GameObject s)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> prev = collect;
			GameObject r;
			hold++;
			try
			{
				if (s.transform.root.go.prefab)
				{
					collect = s.GetComponentsInChildren<Transform>(true).Select(t => t.go).ToList();
					Fill(collect);
					collect = prev;
				}
				r = Copy(s, null, map);
				foreach (object v in map.Values.ToArray()) if (v is Component c && !(c is Transform)) Remap(c, map);
			}
			finally { hold--; collect = prev; }
			r.name = s.name + "(Clone)";
			SyncTree(r);
			return r;
		}

		static GameObject Copy(GameObject s, Transform p, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(s.name);
			g.self = s.self; g.ph = s.ph; g.phDepth = s.phDepth; g.layer = s.layer; g.tag = s.tag;
			Transform a = s.transform, t = g.transform;
			t.localPosition = a.localPosition; t.localScale = a.localScale; t.localRotation = a.localRotation;
			map[s] = g; map[a] = t;
			foreach (Component c in s.comps)
				if (!(c is Transform)) { Component d = (Component)c.CloneRaw(); d.Bind(g); g.comps.Add(d); map[c] = d; }
			if (!(p is null)) t.SetParent(p);
			foreach (Transform k in a.kids.ToArray()) Copy(k.go, t, map);
			return g;
		}

		static readonly MethodInfo Shallow = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		// Re-points references into the copied hierarchy; arrays, collections and serializable classes get their own copies, delegates are not copied.
		static void Remap(Component c, Dictionary<object, object> map)
		{
			for (Type t = c.GetType(); !Base(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					object v = f.GetValue(c), n;
					if (v == null || f.FieldType.IsValueType) continue;
					if (map.TryGetValue(v, out n)) { f.SetValue(c, n); continue; }
					if (v is Delegate) { f.SetValue(c, null); continue; }
					// A serializable class is copied only one level deep here, so any objects it
					// refers to stay shared with the source, unlike Unity, whose Instantiate
					// copies such data by value. List elements that are not part of the copied
					// hierarchy are likewise shared.
					if (!(v is Object || v is string || v is IList || v is IDictionary) && v.GetType().IsSerializable) { f.SetValue(c, Shallow.Invoke(v, null)); continue; }
					if (!(v is IList || v is IDictionary)) continue;
					try { n = v is Array a ? a.Clone() : Activator.CreateInstance(v.GetType(), v); }
					catch { continue; }
					if (n is IList l && !(n is Array && v.GetType().GetElementType().IsValueType))
						for (int i = 0; i < l.Count; i++) if (l[i] != null && map.TryGetValue(l[i], out object m)) l[i] = m;
					f.SetValue(c, n);
				}
		}
	}
}
