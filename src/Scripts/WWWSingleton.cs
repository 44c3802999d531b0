/*
 * Each download runs as a coroutine on one lazily created object that survives scene loads. Both
 * public calls share one request routine, which hands the WWW, or null after an error, to a small
 * wrapper. That wrapper takes the bytes or the texture out for the caller's callback.
 */
using System;
using System.Collections;
using UnityEngine;

// Downloads in a coroutine and calls back with the result, or with null on an error.
public class WWWSingleton : MonoBehaviour {

	private static WWWSingleton _instance;
	public static WWWSingleton Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("WWWSingleton");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<WWWSingleton>();
			}
			return _instance;
		}
	}

	public void RunRequestGetBytes(string url, Action<byte[]> callback) {
		StartCoroutine(Request(url, delegate(WWW www) { callback(www == null ? null : www.bytes); }));
	}

	public void RunRequestGetTexture(string url, EventHandlerWWWTexture callback) {
		StartCoroutine(Request(url, delegate(WWW www) { callback(www == null ? null : www.texture); }));
	}

	private IEnumerator Request(string url, Action<WWW> done) {
		WWW www = new WWW(url);
		yield return www;
		// An error logs a warning and disposes the WWW early, so the callback gets null instead of
		// partial data.
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogWarning("[WWWSingleton] " + url + " : " + www.error);
			www.Dispose();
			www = null;
		}
		done(www);
		if (www != null) www.Dispose();
	}
}
