/*
 * Shorthands that write a message to an ILog at one fixed level each, so callers need not name the
 * LogLevel.
 */
namespace Core.Shared.Interfaces.Log
{
    public static class LogExtensions
    {
        /// <summary>
        /// Each method passes the message on unchanged; formatting and output are left to the ILog
        /// implementation.
        /// </summary>
        public static void WriteBegin(this ILog log, string message)
        {
            log.Write(LogLevel.Begin, message);
        }

        public static void WriteEnd(this ILog log, string message)
        {
            log.Write(LogLevel.End, message);
        }

        public static void WriteInfo(this ILog log, string message)
        {
            log.Write(LogLevel.Info, message);
        }

        public static void WriteWarning(this ILog log, string message)
        {
            log.Write(LogLevel.Warning, message);
        }

        public static void WriteError(this ILog log, string message)
        {
            log.Write(LogLevel.Error, message);
        }
    }
}
