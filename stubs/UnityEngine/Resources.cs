// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): assets read from the Resources folder copied beside the program.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// A file Resources/<path>.<any extension>. Textures: the image if there is one, else a blank texture; other assets: a TextAsset, or null.
		public static Object Load(string path, Type type)
		{
			string file = Find(path);
			if (typeof(Texture).IsAssignableFrom(type))
			{
				Texture2D tex = new Texture2D();
				if (file != null) tex.LoadImage(File.ReadAllBytes(file));
				tex.name = Path.GetFileName(path);
				return tex;
			}
			if (file == null) return null;
			TextAsset asset = new TextAsset();
			asset.bytes = File.ReadAllBytes(file);
			asset.name = Path.GetFileName(path);
			return asset;
		}

		static string Find(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string[] found = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
			return found.Length > 0 ? found[0] : File.Exists(full) ? full : null;
		}
	}
}
