// Stand-in for the cross-promotion module's ExternalImage: setting imageURL downloads the picture, then onLoaded is raised.
using System;
using System.Collections;
using UnityEngine;

public class ExternalImage : MonoBehaviour
{
	public event Action onLoaded;

	[HideInInspector]
	public Texture2D texture;

	private string _imageURL;

	public string imageURL
	{
		get { return _imageURL; }
		set {
			_imageURL = value;
			if (!string.IsNullOrEmpty(value)) StartCoroutine(Load(value));
		}
	}

	private IEnumerator Load(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		if (url != _imageURL) yield break;
		if (www.error != null) {
			Debug.LogWarning("[ExternalImage] " + url + ": " + www.error);
			yield break;
		}
		texture = www.texture;
		if (onLoaded != null) onLoaded();
	}
}
