// Stand-in for UnityEngine.Screen, SleepTimeout and SystemInfo (Unity engine): a landscape phone screen and a stand-in device.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		// A random id made once and kept in the data folder, so it is stable per player.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device_id.txt");
				if (File.Exists(file)) return File.ReadAllText(file).Trim();
				string id = Guid.NewGuid().ToString("N");
				File.WriteAllText(file, id);
				return id;
			}
		}

		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static string deviceModel { get { return "StandIn Phone"; } }
	}
}
