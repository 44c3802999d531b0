// Stand-in for the texture-unwrapping helper: the texture of a finished WWW, handed over once the download is done.
using System.Collections;
using UnityEngine;

public class TextureLoadManager
{
	private static TextureLoadManager _instance;

	public static TextureLoadManager FindTextureLoadManager()
	{
		if (_instance == null) _instance = new TextureLoadManager();
		return _instance;
	}

	public TextureUnwrapper CreateTextureUnwrapper(WWW www)
	{
		return new TextureUnwrapper(www);
	}

	public class TextureUnwrapper
	{
		private WWW _www;

		public Texture2D Texture { get; private set; }

		public TextureUnwrapper(WWW www)
		{
			_www = www;
		}

		public IEnumerator WaitForUnwrapCompletion()
		{
			if (!_www.isDone) yield return _www;
			Texture = _www.texture ?? new Texture2D();
		}
	}
}
