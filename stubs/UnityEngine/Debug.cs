// Stand-in for Unity's Debug: the log, written to standard error (warnings and errors prefixed).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Always false in this stub; Unity gives true in the Editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message)
		{
			Write(null, message);
		}

		public static void LogWarning(object message)
		{
			Write("warning: ", message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write("warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("error: ", message);
		}

		public static void LogException(Exception exception)
		{
			Write("error: ", exception);
		}

		static void Write(string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(prefix == null ? text : prefix + text);
		}
	}
}
