using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyleno.MP.Toolkit.Logging
{
    /// <summary>
    /// Multiple target logger.
    /// </summary>
    internal sealed class MultipleTargetLogger : ILogger
    {
        /// <summary>
        /// Logger targets.
        /// </summary>
        private List<ILogger> _loggers;

        /// <summary>
        /// Create a new mulitple target logger.
        /// </summary>
        /// <param name="loggers">Log target loggers.</param>
        internal MultipleTargetLogger(params ILogger[] loggers)
        {
            // The targets are copied into a new list, so later changes to the caller's array have
            // no effect; a null array throws here.
            _loggers = loggers.ToList();
        }

        /// <summary>
        /// Write message to log file with formatting.
        /// </summary>
        /// <param name="message">Message to write.</param>
        /// <param name="args">Message format arguments.</param>
        public void WriteLine(string message, params object[] args)
        {
            // Each target runs in its own try, so one failing logger never stops the others from
            // getting the message.
            for (int i = 0; i < _loggers.Count; i++)
            {
                try
                {
                    _loggers[i].WriteLine(message, args);
                }
                catch (Exception ex)
                {
                    DebugOutput.WriteLine(Tid<FileLogger>.Instance, ex.ToString());
                }
            }

        }
    } // MultipleTargetLogger

}
