// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): a part of a GameObject; life-cycle methods are found by name.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool filled;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go is null ? base.name : go.name; } set { if (go is null) base.name = value; else go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type t) { return go.GetComponent(t); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }

		internal virtual void Bind(GameObject g) { go = g; }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		// Enabling or disabling a MonoBehaviour calls its OnEnable / OnDisable when its object is active.
		public bool enabled { get { return _enabled; } set { if (_enabled == value) return; _enabled = value; if (!(go is null)) Engine.Sync(go); } }
	}

	public class MonoBehaviour : Behaviour
	{
		// awoken: Awake ran; started: Start ran; live: OnEnable ran last (enabled on an active scene object).
		internal bool awoken, started, live;

		internal override void Bind(GameObject g) { base.Bind(g); awoken = started = live = false; }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine); }
		public void StopAllCoroutines() { Engine.Stop(this); }

		// Calls the named method after that much game time.
		public void Invoke(string methodName, float time) { Engine.invokes.Add((this, methodName, Engine.now + time)); }
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => ReferenceEquals(i.b, this)); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => ReferenceEquals(i.b, this) && i.m == methodName); }
	}
}
