// Stand-in for UnityEngine.Collider and BoxCollider (Unity engine): only what makes an object clickable; enabled comes from Behaviour.
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, where Collider derives from Component, this stub makes it a Behaviour.
	/// </summary>
	public class Collider : Behaviour {}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
	}
}
