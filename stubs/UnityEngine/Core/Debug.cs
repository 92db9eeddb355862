// Stand-in of UnityEngine.Debug: messages go to stderr; DrawLine draws nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string level, object message) => Console.Error.WriteLine(level + (message?.ToString() ?? "Null"));

        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context argument is ignored here; Unity uses it to link the console entry to that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception)
        {
            EngineHost.Errors.Add(exception);
            Write("Exception: ", exception);
        }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
