// The start of the game: does Unity's part (scene table, frame loop) and stands in for the touch screen and renderer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class GameHost
{
	/// <summary>
	/// Guards Scenes.Register so it runs once per process; a later Start with another scene name
	/// only loads that scene and does not register the table again.
	/// </summary>
	static bool _registered;

	// Registers the scene table and loads the first scene.
	public static void Start(string scene = "Start")
	{
		if (!_registered) {
			Scenes.Register();
			_registered = true;
		}
		Engine.LoadScene(scene);
		Engine.Settle();
	}

	public static void Wait(float seconds)
	{
		// Runs the game for the given seconds of game time, then settles it the same way Start and
		// Click do before control returns to the console.
		Engine.Run(seconds);
		Engine.Settle();
	}

	static IEnumerable<GameObject> Active()
	{
		// Skips null entries and objects inactive in the hierarchy, so a panel that is switched
		// off hides all of its children from Show, Find and Click.
		return Engine.Objects.Where(go => go != null && go.activeInHierarchy);
	}

	/// <summary>
	/// Builds the path from the root down, for example a "label" under "Close" under "settings"
	/// gives "settings/Close/label".
	/// </summary>
	public static string PathOf(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
			path = t.gameObject.name + "/" + path;
		return path;
	}

	static bool HasOnClick(GameObject go)
	{
		// Any enabled MonoBehaviour that declares an OnClick method, public or private, makes the
		// object count as clickable.
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			if (mb != null && mb.enabled && mb.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
				return true;
		return false;
	}

	public static bool Clickable(GameObject go)
	{
		// Only the first BoxCollider is checked; an object with no collider counts if it has an
		// OnClick handler, while a disabled collider (as on a friend's avatar) hides it.
		BoxCollider collider = go.GetComponents<BoxCollider>().FirstOrDefault();
		return (collider == null || collider.enabled) && HasOnClick(go);
	}

	static IEnumerable<string> Texts(GameObject go)
	{
		return go.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l.text)).Select(l => l.text);
	}

	// The clickable objects with their labels, then the visible texts.
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		List<GameObject> active = Active().ToList();
		sb.AppendLine("clickable:");
		// The first section lists each clickable path with the texts of its active labels joined
		// by " | "; the second lists every non-empty label, with line breaks turned into spaces so
		// each text stays on one output line.
		foreach (GameObject go in active.Where(Clickable))
			sb.AppendLine("  [" + PathOf(go) + "] " + string.Join(" | ", Texts(go)));
		sb.AppendLine("texts:");
		foreach (GameObject go in active)
			foreach (UILabel l in go.GetComponents<UILabel>())
				if (!string.IsNullOrEmpty(l.text))
					sb.AppendLine("  " + l.text.Replace("\n", " "));
		return sb.ToString();
	}

	public static GameObject Find(string name)
	{
		List<GameObject> active = Active().ToList();
		// A full path match wins; otherwise the bare name or a path suffix is matched, so "Close"
		// finds "settings/Close", and when several objects match, the first in Engine.Objects
		// order is used.
		return active.FirstOrDefault(go => PathOf(go) == name && Clickable(go))
			?? active.FirstOrDefault(go => (go.name == name || PathOf(go).EndsWith("/" + name)) && Clickable(go));
	}

	// NGUI's camera: press, (hold for that much game time,) release, click.
	public static bool Click(string name, float held = 0f)
	{
		GameObject go = Find(name);
		if (go == null)
			return false;
		// Sends press, runs the held time, sends release and then click; when nothing matches the
		// name, no message is sent and false is returned.
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		Engine.Run(held);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		Engine.Settle();
		return true;
	}
}
