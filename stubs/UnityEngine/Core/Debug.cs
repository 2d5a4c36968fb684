// Stand-in for the Unity engine (UnityEngine.CoreModule): Debug, writing the log to standard
// error so that standard output holds only what the typed commands print.
using System;

namespace UnityEngine
{
    public static partial class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

        /// <summary>Logs an error; the context object (clickable in the editor) is named after it.</summary>
        public static void LogError(object message, Object context) =>
            LogError(context ? $"{message} (in {context.name})" : message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}
