// Stand-in for UnityEngine.Application (engine): always playing; data folder from env GAME_DATA; log and low-memory events.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public delegate void LowMemoryCallback();

		public static event LogCallback logMessageReceived;
		public static event LowMemoryCallback lowMemory;

		public static bool isPlaying => true;

		// The folder named by GAME_DATA (default ~/.animal-game), created if missing.
		public static string persistentDataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("GAME_DATA");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".animal-game");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			var handlers = logMessageReceived;
			if (handlers == null) return;
			try { handlers(condition, stackTrace, type); }
			catch (Exception e) { Console.Error.WriteLine("logMessageReceived handler failed: " + e); }
		}
	}
}
