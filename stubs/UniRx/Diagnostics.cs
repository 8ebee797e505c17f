// Stand-in for UniRx.Diagnostics: named loggers whose entries flow through ObservableLogger.Listener,
// and LogToUnityDebug, which writes such entries to Debug.
using System;
using UnityEngine;

namespace UniRx.Diagnostics
{
    public class LogEntry
    {
        public string LoggerName { get; private set; }
        public LogType LogType { get; private set; }
        public string Message { get; private set; }
        public DateTime Timestamp { get; private set; }
        public UnityEngine.Object Context { get; private set; }
        public Exception Exception { get; private set; }
        public string StackTrace { get; private set; }
        public object State { get; private set; }

        public LogEntry(string loggerName, LogType logType, DateTime timestamp, string message,
            UnityEngine.Object context = null, Exception exception = null, string stackTrace = null, object state = null)
        {
            LoggerName = loggerName;
            LogType = logType;
            Timestamp = timestamp;
            Message = message;
            Context = context;
            Exception = exception;
            StackTrace = stackTrace;
            State = state;
        }
    }

    public static class ObservableLogger
    {
        static readonly Subject<LogEntry> s_entries = new Subject<LogEntry>();

        /// <summary>Every entry written by any Logger.</summary>
        public static IObservable<LogEntry> Listener { get { return s_entries.AsObservable(); } }

        internal static void Publish(LogEntry entry) { s_entries.OnNext(entry); }
    }

    public class Logger
    {
        readonly string m_name;

        public Logger(string loggerName) { m_name = loggerName; }

        void Write(LogType type, string message, UnityEngine.Object context = null, Exception exception = null)
        {
            ObservableLogger.Publish(new LogEntry(m_name, type, DateTime.Now, message, context, exception, exception != null ? exception.StackTrace : null));
        }

        public void Log(object message, UnityEngine.Object context = null) { Write(LogType.Log, Convert.ToString(message), context); }
        public void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public void Warning(object message, UnityEngine.Object context = null) { Write(LogType.Warning, Convert.ToString(message), context); }
        public void Error(object message, UnityEngine.Object context = null) { Write(LogType.Error, Convert.ToString(message), context); }
        public void ErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        /// <summary>
        /// A null exception makes this stub throw NullReferenceException, whereas UniRx's Logger
        /// logs it with an empty message.
        /// </summary>
        public void Exception(Exception exception, UnityEngine.Object context = null) { Write(LogType.Exception, exception.ToString(), context, exception); }
    }

    public static class LogEntryExtensions
    {
        /// <summary>Writes each entry to Debug at its level.</summary>
        public static IDisposable LogToUnityDebug(this IObservable<LogEntry> source)
        {
            return source.Subscribe(e =>
            {
                switch (e.LogType)
                {
                    case LogType.Error:
                    case LogType.Assert: Debug.LogError(e.Message, e.Context); break;
                    case LogType.Warning: Debug.LogWarning(e.Message, e.Context); break;
                    case LogType.Exception:
                        if (e.Exception != null) Debug.LogException(e.Exception, e.Context); else Debug.LogError(e.Message, e.Context);
                        break;
                    default: Debug.Log(e.Message, e.Context); break;
                }
            });
        }
    }
}
