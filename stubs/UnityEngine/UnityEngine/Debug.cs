// Stand-in for the Unity engine (Debug, logging): not the project's own code.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Warning = 2, Log, Exception }

    public static class Debug
    {
        private static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            // Messages are only kept in Host.Logs here; Unity writes them to its console and log.
            Host.Logs.Add((type, text));
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }
}
