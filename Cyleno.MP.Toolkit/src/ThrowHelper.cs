/*
 * Builds actions that throw argument or management-pack lookup exceptions when invoked, rather
 * than throwing at once. The static methods compose their message through FormatMessage. Calls
 * through IThrowHelper reach the explicit ThrowArgumentNull instead. That version passes argName
 * as the parameter name and logs the exception before throwing it.
 */
using System;
using Cyleno.MP.Toolkit.Logging;

namespace Cyleno.MP.Toolkit
{
    /// <summary>
    /// Provides IThrowHelper implementation. Not intended to be used directly, 
    /// but throw methods instead.
    /// </summary>
    internal class ThrowHelper: IThrowHelper
    {
        public static Action ThrowArgumentNull(string argName, string message = null)
        {
            return () =>
            {
                throw new ArgumentNullException(FormatMessage($"Argument {argName} cannot be null.", message));
            };
        }

        public static Action ThrowManagementPackNotFound(string managementPackName, string message = null)
        {
            return () =>
            {
                throw new InvalidOperationException(FormatMessage($"There is not management pack with name {managementPackName}.", message));
            };
        }

        public static Action ThrowManagementPackClassNotFound(string managementPackClassName, string message = null)
        {
            return () =>
            {
                throw new InvalidOperationException(FormatMessage($"There is not class '{managementPackClassName}' found.", message));
            };
        }

        private static string FormatMessage(string msg, string details)
        {
            if (!string.IsNullOrWhiteSpace(details))
            {
                // Trailing dots and spaces are trimmed before joining. For example, "Argument x
                // cannot be null." with details "See log" gives "Argument x cannot be null. See
                // log".
                msg = string.Concat(msg.TrimEnd(new[] {'.', ' '}), ". ", details);
            }

            return msg;
        }

        Action IThrowHelper.ThrowArgumentNull(string argName, string message)
        {
            return () =>
            {
                var exn = new ArgumentNullException(argName);
                // Logging happens inside the action, so an exception is logged only when the
                // action is invoked.
                LoggingProvider.Instance.LogException(exn);
                throw exn;
            };
        }
    }
}
