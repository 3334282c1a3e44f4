// Stand-in for LibLog, the source package that the services log through (namespace ...Client.Logging).
// LibLog is not served by any registry here. Like LibLog itself, it is compiled into the library;
// it holds only what the services call and writes to System.Diagnostics.Trace.
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace FENSANIX.DalviTra.IntegrationService.Client.Logging
{
    internal enum LogLevel
    {
        Trace,
        Debug,
        Warn,
        Error
    }

    internal interface ILog
    {
        bool IsEnabled(LogLevel level);

        void Write(LogLevel level, string message, Exception exception);
    }

    internal static class LogProvider
    {
        public static ILog For<T>()
        {
            return new TraceLog(typeof(T).FullName);
        }

        private sealed class TraceLog : ILog
        {
            private readonly string _name;

            public TraceLog(string name)
            {
                _name = name;
            }

            public bool IsEnabled(LogLevel level)
            {
                return System.Diagnostics.Trace.Listeners.Count > 0;
            }

            public void Write(LogLevel level, string message, Exception exception)
            {
                System.Diagnostics.Trace.WriteLine(exception == null ? message : message + Environment.NewLine + exception, $"{level} {_name}");
            }
        }
    }

    internal static class LogExtensions
    {
        public static bool IsTraceEnabled(this ILog log) => log.IsEnabled(LogLevel.Trace);

        public static void Trace(this ILog log, string message) => log.Write(LogLevel.Trace, message, null);

        public static void Debug(this ILog log, string message) => log.Write(LogLevel.Debug, message, null);

        public static void Error(this ILog log, string message) => log.Write(LogLevel.Error, message, null);

        public static void WarnException(this ILog log, string message, Exception exception) => log.Write(LogLevel.Warn, message, exception);

        /// <summary>Logs an error; each {Placeholder} of the message takes the next of the format arguments.</summary>
        public static void ErrorException(this ILog log, string message, Exception exception, params object[] formatArgs)
        {
            var next = 0;
            message = Regex.Replace(message, @"\{[^{}]+\}", m => next < formatArgs.Length ? Convert.ToString(formatArgs[next++]) : m.Value);
            log.Write(LogLevel.Error, message, exception);
        }
    }
}
