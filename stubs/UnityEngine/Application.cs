// Stand-in for UnityEngine.Application (Unity engine): data folder, platform, OpenURL and Quit. LoadLevel is in ApplicationLoad.cs.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static partial class Application
	{
		// The folder given by GAME_DATA_DIR, or a folder under the user's home; created on first use.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tripeaks-game");
				dir = Path.GetFullPath(dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

		public static void Quit() { Debug.Log("[Application] Quit"); }
	}
}
