// Stand-in for UnityEngine.Debug and ILogger (Unity engine): messages go to standard output, errors
// and exceptions to standard error, while unityLogger.logEnabled. Errors and exceptions are counted
// in Engine.ErrorCount even when logging is off.
using System;

namespace UnityEngine
{
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        private sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        private static readonly Logger logger = new Logger();

        // The setter is the host's handle (a development build or not).
        public static bool isDebugBuild { get; set; }

        public static ILogger unityLogger
        {
            get { return logger; }
        }

        public static void Log(object message)
        {
            if (logger.logEnabled)
            {
                Console.Out.WriteLine(message);
            }
        }

        // Not formatted at all while logging is off, as in Unity.
        public static void LogFormat(string format, params object[] args)
        {
            if (logger.logEnabled)
            {
                Log(string.Format(format, args));
            }
        }

        public static void LogError(object message)
        {
            Engine.RecordError(Convert.ToString(message));
            if (logger.logEnabled)
            {
                Console.Error.WriteLine(message);
            }
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            LogError(exception.ToString());
        }

        internal static void ResetState()
        {
            logger.logEnabled = true;
            isDebugBuild = false;
        }
    }
}
