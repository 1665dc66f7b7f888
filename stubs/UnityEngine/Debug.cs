// Stand-in for UnityEngine.Debug (engine): prints "[Log] msg" / "[Warning] msg" / "[Error] msg" to standard output and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object gate = new object();

		// A debug build unless the host is started with GAME_RELEASE=1.
		public static bool isDebugBuild => Environment.GetEnvironmentVariable("GAME_RELEASE") != "1";

		public static void Log(object message) => Write(LogType.Log, message, "");
		public static void Log(object message, Object context) => Write(LogType.Log, message, "");
		public static void LogWarning(object message) => Write(LogType.Warning, message, "");
		public static void LogError(object message) => Write(LogType.Error, message, "");
		public static void LogError(object message, Object context) => Write(LogType.Error, message, "");
		public static void LogException(Exception exception) => LogException(exception, null);

		public static void LogException(Exception exception, Object context)
		{
			if (exception == null) throw new ArgumentNullException(nameof(exception));
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		static void Write(LogType type, object message, string stackTrace)
		{
			var text = message == null ? "Null" : message.ToString();
			var tag = type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : "Error";
			// An exception also shows where it was thrown.
			if (type == LogType.Exception && stackTrace.Length > 0)
				text += " " + stackTrace.TrimStart().Split('\n')[0].Trim();
			lock (gate)
				Console.WriteLine("[" + tag + "] " + text);
			Application.RaiseLog(text, stackTrace, type);
		}
	}
}
