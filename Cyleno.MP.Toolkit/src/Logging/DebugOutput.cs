using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Cyleno.MP.Toolkit.Logging
{
    /// <summary>
    /// Static class for logging to debug output with category.
    /// </summary>
    public static class DebugOutput
    {
        
        /// <summary>
        /// Calls the Win32 OutputDebugString function, which sends text to an attached debugger or
        /// debug viewer.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern void OutputDebugString(string message);

        /// <summary>
        /// Writes a formatted string to the output.
        /// Unlike DebugWriteLine(..) this method is not condtional, so it works in Release builds as well.
        /// </summary>
        /// <param name="category">The category of the formatted string.</param>
        /// <param name="msg">A composite format string specifying the information to write.</param>
        /// <param name="args">An array of objects to write using format. </param>
        public static void WriteLine(ITid category, string msg, params object[] args)
        {
            // Formatting and output errors, including a null category, are swallowed so that
            // logging never throws into the caller.
            try
            {
                DebugOutputWriteLine(string.Format(msg, args), category.FullName);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Writes a formatted string to the output debug listeners if DEBUG conditional symbol is defined.
        /// </summary>
        /// <param name="category">The category of the formatted string.</param>
        /// <param name="msg">A composite format string specifying the information to write.</param>
        /// <param name="args">An array of objects to write using format. </param>
        [Conditional("DEBUG")]
        public static void DebugWriteLine(string category, string msg, params object[] args)
        {
            try
            {
                DebugOutputWriteLine(string.Format(msg, args), category);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Writes a formatted string to the output debug listeners if DEBUG conditional symbol is defined.
        /// </summary>
        /// <param name="category">The category of the formatted string.</param>
        /// <param name="msg">A composite format string specifying the information to write.</param>
        /// <param name="args">An array of objects to write using format. </param>
        [Conditional("DEBUG")]
        public static void DebugWriteLine(ITid category, string msg, params object[] args)
        {
            try
            {
                var text = msg;
                // The message is formatted only when arguments are given, so a message containing
                // literal braces can be logged without args.
                if (args != null && args.Length != 0)
                {
                    text = string.Format(msg, args);
                }

                DebugOutputWriteLine(text, category.ToString());
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Writes a formatted string to the output debug listeners if DEBUG conditional symbol is defined.
        /// </summary>
        /// <param name="category">The category of the string.</param>
        /// <param name="messages">An array of strings, where every string will be written into output as a single line. </param>
        [Conditional("DEBUG")]
        public static void DebugWriteLine(ITid category, params string[] messages)
        {
            try
            {
                foreach (var msg in messages)
                {
                    DebugOutputWriteLine(msg, category.ToString());
                }
            }
            catch
            {
                // ignored
            }
        }

        private static void DebugOutputWriteLine(string message, string category)
        {
            // Each line is written as "category: message".
            OutputDebugString(category + ": " + message);
        }
    }
}
