// Stand-in for UnityEngine.Material and Shader (Unity engine): a named shader and a material holding its main texture.
namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureScale = Vector2.one;

		public Material() {}
		public Material(Shader shader) { this.shader = shader; }
	}
}
