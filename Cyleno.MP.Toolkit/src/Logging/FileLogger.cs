using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Cyleno.MP.Toolkit.Logging
{
    /// <summary>
    /// File logger implementation.
    /// </summary>
    internal sealed class FileLogger : ILogger
    {
        /// <summary>
        /// Thread id.
        /// </summary>
        private WeakReference _tid;

        /// <summary>
        /// Log file writer.
        /// </summary>
        private StreamWriter _logFileWriter;

        /// <summary>
        /// Thread locker object.
        /// </summary>
        private readonly object _sync;

        #region Methods

        /// <summary>
        /// Get current thread id.
        /// </summary>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        /// <summary>
        /// Create a new logger instance.
        /// </summary>
        /// <param name="filepath">Log file path.</param>
        /// <returns>Returns file logger.</returns>
        internal static FileLogger New(string filepath)
        {
            // Appends to the file and shares it for read and write so other processes can read or
            // write the log while it is open. The text is written as UTF-16 (Encoding.Unicode).
            StreamWriter file = new StreamWriter(new FileStream(filepath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.Unicode);
            // The category object is an empty string, so the category column holds only padding
            // spaces. A null lock object makes the constructor create a private one.
            return new FileLogger(string.Empty, file, null);
        }

        #endregion

        #region ctor

        /// <summary>
        /// File logger constructor method.
        /// </summary>
        /// <param name="tid">Tid object.</param>
        /// <param name="file">File stream object.</param>
        /// <param name="sync">Thread locker object.</param>
        internal FileLogger(object tid, StreamWriter file, object sync)
        {
            // Only a weak reference to the category object is held, so it can be collected; GetTid
            // then writes "<EmptyTid>".
            _tid = new WeakReference(tid);
            _logFileWriter = file;
            // Loggers that share one lock object serialize their writes; a null argument gives
            // this logger its own lock.
            _sync = sync ?? new object();
        }

        #endregion

        #region ILogger Members

        /// <summary>
        /// Write message to log file with formatting.
        /// </summary>
        /// <param name="message">Message to write.</param>
        /// <param name="args">Message format arguments.</param>
        public void WriteLine(string message, params object[] args)
        {
            lock (_sync)
            {
                try
                {
                    if (_logFileWriter == null)
                        return;

                    // The message is only passed through string.Format when arguments are given,
                    // so text with literal braces and no arguments is written unchanged.
                    if (args != null && args.Length > 0)
                    {
                        _logFileWriter.WriteLine(FormatMessage(Severity.Always, string.Format(message, args), GetTid(), GetCurrentThreadId(),
                            DateTime.Now));
                    }
                    else
                    {
                        _logFileWriter.WriteLine(FormatMessage(Severity.Always, message, GetTid(), GetCurrentThreadId(), DateTime.Now));
                    }
                    // Flushing after each line keeps the file current if the process stops without
                    // disposing the writer.
                    _logFileWriter.Flush();
                }
                catch (Exception ex)
                {
                    // Logging failures, such as a bad format string or an IO error, go to debug
                    // output and never reach the caller.
                    DebugOutput.WriteLine(Tid<FileLogger>.Instance, ex.ToString());
                }
            } // lock

        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns tid object string value.
        /// </summary>
        /// <returns>Returns tid object string value.</returns>
        private string GetTid()
        {
            string result;

            try
            {
                object target;
                // Reading Target can throw once the reference is finalized, so the message of that
                // exception becomes the category text.
                result = (target = _tid.Target) == null ? "<EmptyTid>" : target.ToString();
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Format output message.
        /// </summary>
        /// <param name="severity">Message severity level.</param>
        /// <param name="message">String message.</param>
        /// <param name="category">Output category.</param>
        /// <param name="threadId">Thread id.</param>
        /// <param name="timestamp">Timestamp.</param>
        /// <returns>Returns formatted output message.</returns>
        private string FormatMessage(Severity severity, string message, string category, int threadId, DateTime timestamp)
        {
            string result;

            try
            {
                // Keeps the last four digits, zero-padded: 123456 gives "3456" and 7 gives "0007".
                string tidValue = Convert.ToString(threadId % 10000);
                while (tidValue.Length < 4)
                    tidValue = "0" + tidValue;

                string indicator = null;

                switch (severity)
                {
                    case Severity.Error:
                        indicator = "*++";
                        break;
                    default:
                        // keep indicator empty
                        break;
                }

                // Pads the category to at least five characters so the columns line up; longer
                // categories are not cut.
                while (category.Length < 5)
                    category += " ";

                // Example: "2024-01-02 03:04:05.678 [0007] *++Cat   text"; with no indicator the
                // category follows the space directly.
                result = string.Format("{0} [{1}] {2}{3} {4}",
                    new object[] { timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff"), tidValue, indicator ?? string.Empty, category, message });
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine(Tid<FileLogger>.Instance, ex.ToString());
                result = GetType().FullName + ":FormatMessage failed due an error ->" + ex.Message;
            }

            return result;
        }

        #endregion
    }

}
