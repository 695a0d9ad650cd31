// Stand-in for Unity's UnityEngine.Application and Debug (the engine is not here). The data folders are set by the
// host (Engine.SetDataFolders); Quit ends the frame loop; OpenURL is recorded; logs print and raise logMessageReceived.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, Switch = 32 }
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string _persistent = Path.Combine(Path.GetTempPath(), "unity-standin-data");
		public static string persistentDataPath { get { return _persistent; } internal set { _persistent = value; } }
		public static string streamingAssetsPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static bool isPlaying { get { return true; } }
		public static bool runInBackground { get; set; }
		public static RuntimePlatform platform
		{
			// Only the three desktop player values come back here, chosen from the host operating
			// system; Unity reports the platform it runs on, editors included.
			get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
		}
		public static string version { get; set; } = "1.0";
		public static int targetFrameRate { get; set; } = -1;
		public static event LogCallback logMessageReceived;

		public static void Quit() { Engine.RequestQuit(); }
		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }

		internal static void Log(LogType type, string message, string stackTrace)
		{
			if (Debug.WriteToConsole)
				(type == LogType.Log ? Console.Out : Console.Error).WriteLine(message);
			logMessageReceived?.Invoke(message, stackTrace ?? "", type);
		}
	}

	public static class Debug
	{
		/// <summary>Stand-in switch: print log lines to the console (the start does; tests may not).</summary>
		public static bool WriteToConsole = true;

		public static void Log(object message) { Application.Log(LogType.Log, message?.ToString() ?? "Null", null); }
		/// <summary>
		/// The context object is ignored here.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Application.Log(LogType.Warning, message?.ToString() ?? "Null", null); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Application.Log(LogType.Error, message?.ToString() ?? "Null", null); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Application.Log(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		/// <summary>
		/// DrawLine draws nothing here; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
	}
}
