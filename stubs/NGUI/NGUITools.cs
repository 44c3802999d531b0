// Stand-in for NGUITools (NGUI 2.x): activation with the child rule, child creation from prefabs, widgets, destruction.
using UnityEngine;

public static class NGUITools
{
	// true: activate the object and, if all its children are inactive, activate them recursively; false: only the object.
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		Attach(parent, go);
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget, new()
	{
		return AddChild(go).AddComponent<T>();
	}

	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null) Object.DestroyImmediate(obj);
	}
}
