// Stand-in for UnityEngine.Application's level loading (Unity engine): the named scene is built from the engine's scene table at the end of the frame.
namespace UnityEngine
{
	public static partial class Application
	{
		public static void LoadLevel(string name) { Engine.pendingLoad = name; }
		public static string loadedLevelName { get { return Engine.scene; } }
	}
}
