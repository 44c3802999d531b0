// Stand-in for UnityEngine.Coroutine and the yield instructions (Unity engine): what a coroutine may yield; the engine loop resumes it.
using System.Collections;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class YieldInstruction {}

	// Resumes after that much game time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Resumes at the end of the current frame.
	public sealed class WaitForEndOfFrame : YieldInstruction {}

	// A running coroutine; yielding it waits until it has finished.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour b;
		internal IEnumerator e;
		internal object wait;
		internal int frame;
		internal double t0;
		internal bool done;
		internal Coroutine() {}
	}
}
