// Stand-in for the namespace UnityEngine.UI (Unity UI), imported by the game but not used.
namespace UnityEngine.UI
{
	public class Graphic {}
}
