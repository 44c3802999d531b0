// Stand-in for UnityEngine.TouchScreenKeyboard (Unity engine): an on-screen keyboard whose text and state are set from outside (host or tests).
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		public string text;
		public bool done, wasCanceled, active = true;

		// The keyboard opened last, for the host or tests to type into.
		public static TouchScreenKeyboard current;

		public static TouchScreenKeyboard Open(string text)
		{
			current = new TouchScreenKeyboard();
			current.text = text ?? "";
			return current;
		}
	}
}
