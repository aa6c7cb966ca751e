// Stand-in for UnityEngine.Debug (Unity engine): logs to the console and to the registered log callbacks; draws nothing.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild
		{
			// Always true here; Unity gives false in non-development player builds.
			get { return true; }
		}

		public static void Log(object message)
		{
			Write(message, LogType.Log);
		}

		public static void Log(object message, Object context)
		{
			Write(message, LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Write(message, LogType.Warning);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(message, LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write(message, LogType.Error);
		}

		public static void LogError(object message, Object context)
		{
			Write(message, LogType.Error);
		}

		public static void LogException(Exception exception)
		{
			Write(exception, LogType.Exception);
		}

		/// <summary>
		/// All DrawLine overloads draw nothing here; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		private static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			UnityHost.Log(text, type);
		}
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
