// Stand-in for the vendor's log library (it can't be had here): appends time-stamped lines to
// prefix + date + ".log" in the log folder.
using System;
using System.IO;

namespace Horizon.Log
{
    public static class SimpleLog
    {
        public enum Severity
        {
            Debug,
            Info,
            Exception
        }

        private static readonly object _lock = new object();
        private static string _folder = ".";
        private static string _prefix = "";
        private static Severity _filter = Severity.Debug;

        /// <summary>
        /// Creates the folder; lines below the filter are not written.
        /// </summary>
        public static void SetLogFile(string logDir, string prefix, Severity severityFilter = Severity.Debug)
        {
            Directory.CreateDirectory(logDir);
            _folder = logDir;
            _prefix = prefix;
            _filter = severityFilter;
        }

        /// <summary>
        /// Lines are always written at once, so <paramref name="immediate"/> changes nothing here.
        /// </summary>
        public static void Info(string message, bool immediate = false)
        {
            Write(Severity.Info, message);
        }

        public static void Log(Exception exception, bool immediate = false)
        {
            Write(Severity.Exception, exception.ToString());
        }

        private static void Write(Severity severity, string text)
        {
            if (severity < _filter)
            {
                return;
            }
            lock (_lock)
            {
                string file = Path.Combine(_folder, _prefix + DateTime.Now.ToString("yyyyMMdd") + ".log");
                File.AppendAllText(file, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}", DateTime.Now, severity, text, Environment.NewLine));
            }
        }
    }
}
