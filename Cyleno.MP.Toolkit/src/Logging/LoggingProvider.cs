using System;
using System.IO;
using System.Text;

namespace Cyleno.MP.Toolkit.Logging
{
    /// <summary>
    /// Hands out file loggers that share one log file, Cyleno.MP.Toolkit.log next to the running
    /// program, and one lock object; each logger writes under the category it was asked for.
    /// </summary>
    public sealed class LoggingProvider
    {
        public static readonly LoggingProvider Instance = new LoggingProvider();

        private readonly StreamWriter _file;

        private readonly object _sync = new object();

        private LoggingProvider()
        {
            var filepath = Path.Combine(AppContext.BaseDirectory, "Cyleno.MP.Toolkit.log");
            _file = new StreamWriter(new FileStream(filepath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.Unicode);
        }

        public ILogger GetLogger(ITid tid)
        {
            return new FileLogger(tid, _file, _sync);
        }

        public void LogException(Exception exception)
        {
            GetLogger(Tid<LoggingProvider>.Instance).WriteLine(exception.ToString());
        }
    }
}
