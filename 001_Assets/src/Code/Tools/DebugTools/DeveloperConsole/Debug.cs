using UnityEngine;
using System;

#pragma warning disable 1591

public class Debug
	{
		// Null for release 
		public const bool isDebugBuild = false;


		public static bool developerConsoleVisible;


		// PROPERTIES
#if DEBUG
        static DeveloperConsole console
        {
            get
            {
                if (_console == null)
                {
                    _console = DeveloperConsole.instance;
                }
                return _console; }
        }

		static DeveloperConsole _console;
#endif
		public static void Log(object message)
		{

        #if DEBUG
			UnityEngine.Debug.Log(message);
			if (console != null)
				console.logBuffer.HandleLog(message as string, "", LogType.Log);
        #endif
		}

		public static void Log(object message, object context)
		{
        #if DEBUG
			UnityEngine.Debug.Log(message, context as UnityEngine.Object);
			if (console != null)
				console.logBuffer.HandleLog(message as string, "", LogType.Log);
        #endif
		}

		public static void LogWarning(object message)
		{
        #if DEBUG
			UnityEngine.Debug.LogWarning(message);
			if (console != null)
				console.logBuffer.HandleLog(message as string, "", LogType.Warning);
        #endif
		}

		public static void LogWarning(object message, object context)
		{
        #if DEBUG
			UnityEngine.Debug.LogWarning(message, context as UnityEngine.Object);
			if (console != null)
				console.logBuffer.HandleLog(message as string, "", LogType.Warning);
        #endif
		}

		public static void LogError(object message)
		{
        #if DEBUG
			UnityEngine.Debug.LogError(message);
			if (console != null)
				console.logBuffer.HandleLog(message as string, "", LogType.Error);
        #endif
		}

		public static void LogError(object message, object context)
		{
        #if DEBUG
			UnityEngine.Debug.LogError(message, context as UnityEngine.Object);
			if (console != null)
				console.logBuffer.HandleLog(message as string, "", LogType.Error);
        #endif
		}

		public static void LogException(Exception e)
		{
        #if DEBUG
			UnityEngine.Debug.LogException(e);
			if (console != null)
			{
				var exceptionString = e.ToString();

				var firstNewLine = exceptionString.IndexOf('\n');
				var firstPart = exceptionString.Substring(0, firstNewLine > 0 ? firstNewLine : exceptionString.Length);

				console.logBuffer.HandleLog(firstPart, exceptionString, LogType.Exception);
			}
        #endif
		}

		public static void LogException(Exception e, object context)
		{
        #if DEBUG
			UnityEngine.Debug.LogException(e, context as UnityEngine.Object);
			if (console != null)
			{
				var exceptionString = e.ToString();

				var firstNewLine = exceptionString.IndexOf('\n');
				var firstPart = exceptionString.Substring(0, firstNewLine > 0 ? firstNewLine : exceptionString.Length);

				console.logBuffer.HandleLog(firstPart, exceptionString, LogType.Exception);
			}
        #endif
		}
		
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
		{
        #if DEBUG
			UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
        #endif
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
        #if DEBUG
			UnityEngine.Debug.DrawLine(start, end, color, duration);
        #endif
		}

	}

#pragma warning restore 1591
