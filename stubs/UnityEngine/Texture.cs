// Stand-in for UnityEngine.Texture and Texture2D (Unity engine): RGBA pixels with real size, PNG/JPEG decoding and PNG encoding.
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Texture : Object
	{
		protected int _w = 8, _h = 8;

		public int width { get { return _w; } }
		public int height { get { return _h; } }
		public TextureWrapMode wrapMode;
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		byte[] _pixels;

		// A blank placeholder texture.
		public Texture2D() : this(8, 8) {}

		public Texture2D(int width, int height) { Resize(width, height); }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) {}

		void Resize(int w, int h) { _w = w; _h = h; _pixels = new byte[w * h * 4]; }

		// Replaces size and pixels with the decoded PNG or JPEG; false (and unchanged) if the bytes are not an image.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			try
			{
				ImageResult img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				_w = img.Width; _h = img.Height; _pixels = img.Data;
				return true;
			}
			catch { return false; }
		}

		public void Apply() {}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new ImageWriter().WritePng(_pixels, _w, _h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}
}
