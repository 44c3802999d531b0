// Stand-in for UnityEngine.Transform (Unity engine): parent and children with local position, scale and rotation; every GameObject has one.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform up;
		internal List<Transform> kids = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		internal Transform() {}

		public Vector3 eulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value.x, value.y, value.z); } }
		// World position, parents' scale and rotation left out.
		public Vector3 position
		{
			get { return up is null ? localPosition : up.position + localPosition; }
			set { localPosition = up is null ? value : value - up.position; }
		}

		public Transform parent { get { return up; } set { SetParent(value); } }
		public Transform root { get { Transform t = this; while (!(t.up is null)) t = t.up; return t; } }
		public List<Transform> children { get { return kids; } }
		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int index) { return kids[index]; }

		public void SetParent(Transform p)
		{
			if (ReferenceEquals(p, up)) return;
			for (Transform t = p; !(t is null); t = t.up) if (ReferenceEquals(t, this)) return;
			if (!(up is null)) up.kids.Remove(this);
			up = p;
			if (!(p is null)) p.kids.Add(this);
			Engine.SyncTree(go);
		}

		// A child by name or by a path a/b/c below this transform.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string n in path.Split('/'))
			{
				t = t.kids.Find(k => k.go.name == n);
				if (t is null) return null;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }
	}
}
