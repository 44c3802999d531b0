// Helpers of the scene table: objects, buttons and labels as the scenes' prefabs have them.
using UnityEngine;

public static partial class Scenes
{
	// An object under a parent (a root object when parent is null).
	public static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		if (!active)
			go.SetActive(false);
		return go;
	}

	public static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	// A button: a collider, a ClickSender and its label.
	public static GameObject Button(string name, GameObject parent, string text = null)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		ClickSender cs = go.AddComponent<ClickSender>();
		UILabel label = Add<UILabel>("label", go);
		label.text = text;
		cs.label_go = label.gameObject;
		return go;
	}

	// A panel prefab: its class and the remote managers some panels look up on themselves.
	public static GameObject Panel<T>(string name) where T : Component
	{
		GameObject go = Engine.Prefab(name);
		go.AddComponent<RemoteManager>();
		go.AddComponent<RemoteManagerSimple>();
		go.AddComponent<T>();
		return go;
	}

	// A sound/music button: its cross says "off".
	public static GameObject Toggle(string name, GameObject parent)
	{
		GameObject go = Button(name, parent);
		ToggleVisual tv = go.AddComponent<ToggleVisual>();
		tv.cross = Add<UISprite>("cross", go);
		tv.cross.gameObject.AddComponent<UILabel>().text = "off";
		return go;
	}
}
