using System.Collections.Generic;
using UnityEngine;

public class TextUtil : MonoBehaviour {

	private static TextUtil _instance;
	public static TextUtil Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("TextUtil");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<TextUtil>();
			}
			return _instance;
		}
	}

	public string default_language = "en";
	public string current_language = "en";
	// key -> text of the current language, filled from the server's locale
	public Dictionary<string, string> lang = new Dictionary<string, string>();

	// The text of key with {0}, {1}... replaced by args; the key itself when it has no text.
	public string GetText(string key, params string[] args) {
		string text;
		if (key == null || lang == null || !lang.TryGetValue(key, out text) || text == null) {
			return key;
		}
		if (args != null) {
			for (int i = 0; i < args.Length; i++) {
				text = text.Replace("{" + i + "}", args[i]);
			}
		}
		return text;
	}
}
