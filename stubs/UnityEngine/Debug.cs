// Stand-in for UnityEngine.Debug and UnityEngine.UnityException (Unity engine): the console log, messages to stdout, warnings and errors to stderr.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// Set false to keep the console quiet (tests).
		public static bool logEnabled = true;

		public static void Log(object message) { if (logEnabled) Console.Out.WriteLine("[Log] " + message); }
		public static void LogWarning(object message) { if (logEnabled) Console.Error.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { if (logEnabled) Console.Error.WriteLine("[Error] " + message); }
	}

	public class UnityException : Exception
	{
		public UnityException() {}
		public UnityException(string message) : base(message) {}
	}
}
