/*
 * Static logging hub. Handlers subscribe through the LogHandlers event, and each Log method
 * forwards the message with a fixed level to every handler, doing nothing when none is subscribed.
 */
namespace Engine
{
    public static class Logger
    {
        public delegate void LogDelegate(string msg, LogLevel level = LogLevel.Info);

        public enum LogLevel
        {
            Info = 0,
            Warning = 1,
            Error = 2,
        }

        /// <summary>
        /// A multicast delegate: the event accessors combine and remove handlers, and one call runs
        /// them in subscription order.
        /// </summary>
        private static LogDelegate LogDelegates;

        public static event LogDelegate LogHandlers
        {
            add
            {
                LogDelegates += value;
            }
            remove
            {
                LogDelegates -= value;
            }
        }

        public static void Log(string msg)
        {
            if (LogDelegates != null)
            {
                LogDelegates(msg, LogLevel.Info);
            }
        }

        public static void LogWarning(string msg)
        {
            if (LogDelegates != null)
            {
                LogDelegates(msg, LogLevel.Warning);
            }
        }

        public static void LogError(string msg)
        {
            if (LogDelegates != null)
            {
                LogDelegates(msg, LogLevel.Error);
            }
        }
    }
}
